/*
 * Drives the add-in through host key-ins and checks what lands in the active model. Each test
 * writes the tab files into a temporary current folder, issues the key-ins inside it, then
 * inspects the model's elements.
 */
using System.Collections.Generic;

using Bentley.DgnPlatformNET.Elements;
using Bentley.MstnPlatformNET;
using Xunit;

namespace FenroNor.Tests
{
    /// <summary>
    /// The add-in as the host starts it: mdl load, the key-in QuanTab, then a data point or a reset.
    /// </summary>
    public class StartTests
    {
        private const string GridLines = "L|1|0|1|-2\n";
        private const string TextData = "X|1|0.5|0.5|7|0\nT|1|-1|Tab 7\n";

        [Fact]
        public void KeyinAndDataPointPlaceTheTabAsOneCellAtThePoint()
        {
            // This list belongs to the model active now, so later asserts on it still see this
            // model after the file switch below.
            List<Element> elements = Session.Instance.GetActiveDgnModel().Elements;
            using (new TabFolder(GridLines, TextData))
            {
                // Key-ins run inside the folder's lifetime so the add-in finds TabFiles in the
                // current directory.
                Session.Instance.Keyin("mdl load QuanTabCE");
                Session.Instance.Keyin("quantab");
                Session.Instance.Keyin("xy=2,3");
            }
            CellHeaderElement cell = Assert.IsType<CellHeaderElement>(elements[elements.Count - 1]);
            TabFolder.AssertAt(20000, 30000, cell.Origin);
            Assert.Equal(2, cell.Children.Count);
            LineElement line = Assert.IsType<LineElement>(cell.Children[0]);
            // Line fields 1,0 and 1,-2 added to the point 2,3 give 3,3 and 3,1; at 10000 UORs per
            // unit that is 30000,30000 and 30000,10000.
            TabFolder.AssertAt(30000, 30000, line.StartPoint);
            TabFolder.AssertAt(30000, 10000, line.EndPoint);
            TextHandlerBase text = Assert.IsType<TextHandlerBase>(cell.Children[1]);
            Assert.Equal("Tab 7", text.Text);
            TabFolder.AssertAt(30000, 20000, text.Origin);

            // After a switch to another file the next tab goes to its model, the active one.
            using (new TabFolder(GridLines, TextData))
            {
                Session.Instance.Keyin("newfile");
                Session.Instance.Keyin("QuanTab");
                Session.Instance.Keyin("xy=2,3");
            }
            // The new file's model starts empty, so exactly one cell means the tab went there.
            Assert.IsType<CellHeaderElement>(Assert.Single(Session.Instance.GetActiveDgnModel().Elements));
        }

        [Fact]
        public void ResetEndsTheToolSoALaterDataPointPlacesNothing()
        {
            List<Element> elements = Session.Instance.GetActiveDgnModel().Elements;
            // The count is taken first because the session is shared and earlier tests may have
            // left elements.
            int before = elements.Count;
            using (new TabFolder(GridLines, TextData))
            {
                Session.Instance.Keyin("mdl load QuanTabCE");
                Session.Instance.Keyin("QuanTab");
                Session.Instance.Keyin("reset");
                Session.Instance.Keyin("xy=2,3");
            }
            Assert.Equal(before, elements.Count);
        }
    }
}

/*
 * Tests the tab placement against the session's shared design file: each test has Place add a Grid
 * level if needed, lay out the two tab files for PlaceTab, pick at (2, 3) master units and read
 * back the children of the cell it added last. With 10000 UORs per master unit, the pick adds
 * (20000, 30000) to every file point. Session.Instance is one object for the whole run, so levels
 * and elements pile up across tests.
 */
using System.Collections.Generic;
using System.IO;

using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Xunit;

namespace FenroNor.Tests
{
    /// <summary>
    /// The record rules of the tab files, through PlaceTab with a pick at (2, 3) master units.
    /// </summary>
    public class PlaceTabTests
    {
        /// <summary>
        /// Returns the last model element's children; the cast fails if PlaceTab added no cell.
        /// </summary>
        private static IList<Element> Place(string gridLines, string textData)
        {
            List<string> levels = Session.Instance.GetActiveDgnFile().LevelNames;
            // The level table outlives each test, so Grid is added only the first time.
            if (!levels.Contains("Grid"))
                levels.Add("Grid");
            // The folder lasts only while PlaceTab runs.
            using (new TabFolder(gridLines, textData))
            {
                QuanTabTool.PlaceTab(new DPoint3d(2, 3));
            }
            List<Element> elements = Session.Instance.GetActiveDgnModel().Elements;
            return ((CellHeaderElement)elements[elements.Count - 1]).Children;
        }

        private static void AssertSymbology(string level, uint color, int lineStyle, uint weight, Element element)
        {
            // Compares level ids by looking the name up in the active file, whose ids are the list
            // position plus one.
            Assert.Equal(Settings.GetLevelIdFromName(level).Id, element.Level.Id);
            Assert.Equal(color, element.Color);
            Assert.Equal(lineStyle, element.LineStyle);
            Assert.Equal(weight, element.Weight);
        }

        #region L and S records
        [Fact]
        public void LineEndsAreTheFileValuesPlusThePickInUors()
        {
            // (1.5 + 2, 0 + 3) gives (35000, 30000); (1.5 + 2, -2 + 3) gives (35000, 10000).
            IList<Element> children = Place("L|1.5|0|1.5|-2\n", "");
            LineElement line = Assert.IsType<LineElement>(Assert.Single(children));
            TabFolder.AssertAt(35000, 30000, line.StartPoint);
            TabFolder.AssertAt(35000, 10000, line.EndPoint);
        }

        [Fact]
        public void LinesTakeTheSymbologyOfTheLatestStyleRecord()
        {
            IList<Element> children = Place("S|Grid|3|2|4\nL|0|0|1|0\nS|Default|5|1|1\nL|0|0|1|0\n", "");
            AssertSymbology("Grid", 3, 2, 4, children[0]);
            AssertSymbology("Default", 5, 1, 1, children[1]);
        }

        [Fact]
        public void BadLevelOrLineStyleNameLeavesTheEarlierSettingsPartlyApplied()
        {
            // The NoSuchLevel record changes nothing, so the first line keeps Grid, 3, 2, 4. The
            // next record sets level Default and colour 6 before its style fails, so the second
            // line keeps style 2 and weight 4.
            IList<Element> children = Place("S|Grid|3|2|4\nS|NoSuchLevel|5|1|1\nL|0|0|1|0\n" +
                "S|Default|6|NoSuchStyle|1\nL|0|0|1|0\n", "");
            AssertSymbology("Grid", 3, 2, 4, children[0]);
            AssertSymbology("Default", 6, 2, 4, children[1]);
        }
        #endregion

        #region X and T records
        [Fact]
        public void TextTakesFontWidthAndHeightInUorsFromTheLatestXRecord()
        {
            // Sizes scale by 10000: 0.5 gives 5000 and 0.1 gives 1000.
            IList<Element> children = Place("", "X|3|0.5|0.25|7|0\nT|1|-1|A\nX|Arial|0.1|0.2|7|0\nT|1|-1|B\n");
            TextHandlerBase first = (TextHandlerBase)children[0], second = (TextHandlerBase)children[1];
            Assert.Equal("3", first.Font.Name);
            Assert.Equal(5000, first.Width, 6);
            Assert.Equal(2500, first.Height, 6);
            Assert.Equal("Arial", second.Font.Name);
            Assert.Equal(1000, second.Width, 6);
            Assert.Equal(2000, second.Height, 6);
        }

        [Fact]
        public void FirstXRecordIsCenterMiddleAndLaterOnesFollowTheirCode()
        {
            // Code 14 is ignored on the first X record but gives RightBaseline on the second; 99
            // comes out as LeftBaseline.
            IList<Element> children = Place("", "X|1|1|1|14|0\nT|0|0|A\nX|1|1|1|14|0\nT|0|0|B\nX|1|1|1|99|0\nT|0|0|C\n");
            Assert.Equal(TextElementJustification.CenterMiddle, ((TextHandlerBase)children[0]).Justification);
            Assert.Equal(TextElementJustification.RightBaseline, ((TextHandlerBase)children[1]).Justification);
            Assert.Equal(TextElementJustification.LeftBaseline, ((TextHandlerBase)children[2]).Justification);
        }

        [Fact]
        public void TabNumberAfterTheSecondXRecordIsCentredOnTheGridFilesFirstLine()
        {
            // The two grid lines are children 0 and 1, so the texts start at child 2.
            IList<Element> children = Place("L|4|0|6|-2\nL|0|0|10|0\n",
                "X|1|1|1|7|0\nT|0|-1|Title\nX|1|1|1|7|0\nT|0|-2|1\nX|1|1|1|7|0\nT|0|-3|Other\n");
            // Title at (0 + 2, -1 + 3) in master units.
            TabFolder.AssertAt(20000, 20000, ((TextHandlerBase)children[2]).Origin);
            // x is 7, the first line's midpoint x of 5 plus 2; y is 1, the record's -2 plus 3.
            TabFolder.AssertAt(70000, 10000, ((TextHandlerBase)children[3]).Origin);
            TabFolder.AssertAt(20000, 0, ((TextHandlerBase)children[4]).Origin);
        }

        [Fact]
        public void RotationTurnsTheTextAboutItsOrigin()
        {
            // A rotation about its own origin leaves "Turned" at (1 + 2, -1 + 3), that is (30000,
            // 20000).
            IList<Element> children = Place("", "X|1|1|1|7|0\nT|0|0|Title\nX|1|1|1|7|0\nX|1|1|1|1|90\nT|1|-1|Turned\n");
            TextHandlerBase turned = (TextHandlerBase)children[1];
            Assert.Equal(0, ((TextHandlerBase)children[0]).Rotation, 6);
            Assert.Equal(90, turned.Rotation, 6);
            TabFolder.AssertAt(30000, 20000, turned.Origin);
        }

        [Fact]
        public void BackslashBecomesDoublePercent()
        {
            IList<Element> children = Place("", "T|0|0|1\\2\n");
            Assert.Equal("1%%2", ((TextHandlerBase)Assert.Single(children)).Text);
        }

        [Fact]
        public void RecordWithTooFewColumnsIsSkipped()
        {
            // Each short record is skipped, so the line keeps default symbology, only one line is
            // placed, and the 2-unit width never applies.
            IList<Element> children = Place("S|Grid|3|2\nL|0|0|1\nL|0|0|1|0\n", "X|1|2|2|14\nT|0|0\nT|0|0|ok\n");
            AssertSymbology("Default", 0, 0, 0, children[0]);
            TextHandlerBase text = (TextHandlerBase)children[1];
            Assert.Equal(2, children.Count);
            Assert.Equal("ok", text.Text);
            Assert.NotEqual(20000, text.Width);
        }
        #endregion

        [Fact]
        public void MissingTabFileThrowsNamingItsPathAndPlacesNothing()
        {
            List<Element> elements = Session.Instance.GetActiveDgnModel().Elements;
            int before = elements.Count;
            // A null file is left out, and PlaceTab is expected to throw naming it.
            using (new TabFolder(null, "T|0|0|x\n"))
            {
                FileNotFoundException ex = Assert.Throws<FileNotFoundException>(() => QuanTabTool.PlaceTab(new DPoint3d(2, 3)));
                Assert.Contains(Path.Combine("TabFiles", "TabGridLines.txt"), ex.Message);
            }
            using (new TabFolder("L|0|0|1|0\n", null))
            {
                FileNotFoundException ex = Assert.Throws<FileNotFoundException>(() => QuanTabTool.PlaceTab(new DPoint3d(2, 3)));
                Assert.Contains(Path.Combine("TabFiles", "TabTextData.txt"), ex.Message);
            }
            // Neither failed call may add an element.
            Assert.Equal(before, elements.Count);
        }

        [Fact]
        public void SettingComesFromTheDllConfigAndAMissingKeyGivesEmpty()
        {
            Assert.Equal("TabGridLines.txt", QuanTabAddIn.GetSettingFromDLLConfig("TabGridLinesFile"));
            // A key that isn't there gives an empty string, not null or an exception.
            Assert.Equal(string.Empty, QuanTabAddIn.GetSettingFromDLLConfig("NoSuchSetting"));
        }
    }
}

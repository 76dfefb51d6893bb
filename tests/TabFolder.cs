using System;
using System.IO;

using Bentley.GeometryNET;
using Xunit;

// The stand-in's session (one model, one active tool) and the current folder are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenroNor.Tests
{
    /// <summary>
    /// A new temporary folder, current until disposed, holding the tab files that the add-in's
    /// settings name; a null content leaves that file out.
    /// </summary>
    internal sealed class TabFolder : IDisposable
    {
        private readonly string m_previousFolder = Directory.GetCurrentDirectory();
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TabFolder(string gridLines, string textData)
        {
            Directory.CreateDirectory(Path.Combine(m_folder, "TabFiles"));
            if (gridLines != null)
                File.WriteAllText(Path.Combine(m_folder, "TabFiles", "TabGridLines.txt"), gridLines);
            if (textData != null)
                File.WriteAllText(Path.Combine(m_folder, "TabFiles", "TabTextData.txt"), textData);
            Directory.SetCurrentDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_previousFolder);
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Asserts a point's X and Y, in UORs.
        /// </summary>
        public static void AssertAt(double x, double y, DPoint3d point)
        {
            Assert.Equal(x, point.X, 6);
            Assert.Equal(y, point.Y, 6);
        }
    }
}

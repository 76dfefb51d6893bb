/*
 * Key-in entry point that starts the interactive pick of the tab's top-left corner by installing a
 * SelectTabPointTool.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace FenroNor
{
     class KeyinCommands
    {
        public static void Start(string unparsed)
        {
            SelectTabPointTool selectPointTool = new SelectTabPointTool(0, 0, "QuanTab");
            selectPointTool.InstallTool();
        }
    }
}

/*
 * Interactive tool that takes one data point, converts it from UORs to master units and hands it
 * to QuanTabTool.PlaceTab, showing any error in a message box. After one pick or a reset the tool
 * exits, and restarting installs a fresh instance with the same name.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace FenroNor
{
    /// <summary>
    /// Tool to select the top left point for the tab
    /// </summary>
    class SelectTabPointTool : DgnPrimitiveTool
    {
        private string m_toolName;

        public SelectTabPointTool(int toolId, int prompt, string toolName) :
            base(toolId, prompt)
        {
            m_toolName = toolName;
        }
        #region Protected methods
        protected override void ExitTool()
        {
            base.ExitTool();
        }
        protected override void OnPostInstall()
        {
            // AccuSnap is enabled so the corner can snap to existing geometry.
            AccuSnap.SnapEnabled = true;
            base.OnPostInstall();
        }
        protected override bool OnDataButton(DgnButtonEvent ev)
        {
            DPoint3d selectedPoint = ev.Point;
            // Multiplying by UORConversion turns the UOR event point into master units; PlaceTab
            // scales back to UORs itself.
            selectedPoint.ScaleInPlace(QuanTabAddIn.UORConversion);
            try
            {
                QuanTabTool.PlaceTab(selectedPoint);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error placing tab: " + ex.Message, "QuanTab Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            ExitTool();
            return true;
        }
        /// <summary>
        /// Draws nothing, so no preview follows the cursor before the click.
        /// </summary>
        protected override void OnDynamicFrame(DgnButtonEvent ev)
        {
        }
        protected override bool OnResetButton(DgnButtonEvent ev)
        {
            ExitTool();
            return true;
        }
        protected override void OnRestartTool()
        {
            // Tool id and prompt are reset to 0; only the name is carried over.
            InstallNewInstance(0, 0, m_toolName);
        }
        #endregion

        public static void InstallNewInstance(int toolId, int prompt, string toolName)
        {
            SelectTabPointTool tool = new SelectTabPointTool(toolId, prompt, toolName);
            tool.InstallTool();
        }
    }
   
}

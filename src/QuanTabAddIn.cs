/*
 * Add-in host that records its instance and its folder when loaded, and offers static helpers for
 * the tab code. The helpers read unit conversions from the active model and string settings from
 * the add-in assembly's own .config file. UORConversion turns UORs into master units, and callers
 * invert it to go back. A missing setting comes back as an empty string rather than null.
 */
using System;
using System.Reflection;
using System.Configuration;

using Bentley.MstnPlatformNET;
using Bentley.MstnPlatformNET.InteropServices;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace FenroNor
{
    [AddIn(MdlTaskID = "QuanTabCE_SELRAVEX")]
    public class QuanTabAddIn : AddIn
    {
        #region public static variables
        /// <summary>
        /// Set by the constructor, so it holds the last add-in instance the host created.
        /// </summary>
        public static AddIn Instance = null;
        public static string AppPath = "";
        public static double UnitConversion //returns the working unit conversion with respect to meters of the current model
        {
            get
            {
                UnitDefinition du = Session.Instance.GetActiveDgnModel().GetModelInfo().GetMasterUnit();
                // Ratio of the master unit's numerator to its denominator, read again from the
                // active model on every access.
                return du.Numerator / du.Denominator;
            }
        }
        public static double UORConversion
        {
            get
            {
                ModelInfo mi = Session.Instance.GetActiveDgnModel().GetModelInfo();
                // Inverse of UORs per master unit: with 10000 UORs per master unit this is 0.0001,
                // so multiplying a UOR point by it yields master units.
                return 1.0 / mi.UorPerMaster;
            }
        }
        public static string GetSettingFromDLLConfig(string sSettingName)
        {
            // Opens the configuration beside the executing assembly (its .dll.config), not the
            // host executable's.
            Configuration cfg = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
            if (cfg.AppSettings.Settings[sSettingName] != null)
                return cfg.AppSettings.Settings[sSettingName].Value;
            else
                return string.Empty;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// AddIn Constructor
        /// </summary>
        /// <param name="mdlDesc"></param>
        private QuanTabAddIn(System.IntPtr mdlDesc)
            : base(mdlDesc)
        {
            QuanTabAddIn.Instance = this;

        }
        #endregion

        #region Overrides

        protected override int Run(String[] commandLine)
        {
            ReloadEvent += new AddIn.ReloadEventHandler(AddIn_ReloadEvent);
            UnloadedEvent += new AddIn.UnloadedEventHandler(AddIn_UnloadedEvent);
            SetAppPath();
            
            return 0;
        }

        void AddIn_ReloadEvent(AddIn sender, AddIn.ReloadEventArgs eventArgs)
        {
        }

        void AddIn_UnloadedEvent(AddIn sender, AddIn.UnloadedEventArgs eventArgs)
        {
        }
        protected override void OnUnloading(AddIn.UnloadingEventArgs eventArgs)
        {
            base.OnUnloading(eventArgs);
        }
        #endregion
        private static void SetAppPath()
        {
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            string thePath = assemblyName.CodeBase.Substring(8);
            AppPath = System.IO.Path.GetDirectoryName(thePath);
        }
    }
}

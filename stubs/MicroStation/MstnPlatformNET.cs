// A plain stand-in for the host's .NET API (Bentley.MstnPlatformNET), written from this add-in's
// calls: the host can't be had here. Session also does the host's part of loading an add-in and
// passing it key-ins, data points and resets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

using Bentley.DgnPlatformNET;
using Bentley.GeometryNET;

namespace Bentley.MstnPlatformNET
{
    /// <summary>
    /// Marks the class that the host makes when it loads the add-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }
    }

    /// <summary>
    /// The base of an add-in's main class.
    /// </summary>
    public abstract class AddIn
    {
        #region Events
        public delegate void ReloadEventHandler(AddIn sender, ReloadEventArgs eventArgs);
        public delegate void UnloadedEventHandler(AddIn sender, UnloadedEventArgs eventArgs);
        public class ReloadEventArgs : EventArgs
        {
        }
        public class UnloadedEventArgs : EventArgs
        {
        }
        public class UnloadingEventArgs : EventArgs
        {
        }
#pragma warning disable 67 // the stand-in never reloads or unloads an add-in
        public event ReloadEventHandler ReloadEvent;
        public event UnloadedEventHandler UnloadedEvent;
#pragma warning restore 67
        #endregion

        protected AddIn(IntPtr mdlDesc)
        {
        }
        protected abstract int Run(string[] commandLine);
        protected virtual void OnUnloading(UnloadingEventArgs eventArgs)
        {
        }
        internal int Start(string[] commandLine)
        {
            return Run(commandLine);
        }
    }

    /// <summary>
    /// The session: the active design file holding one model, the active tool, and the key-ins of
    /// the loaded add-ins.
    /// </summary>
    public class Session
    {
        private static Session m_instance;
        private DgnFile m_activeFile = new DgnFile();
        private readonly Dictionary<string, MethodInfo> m_keyins = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        public static Session Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new Session();
                return m_instance;
            }
        }
        internal DgnPrimitiveTool ActiveTool { get; set; }

        public DgnModel GetActiveDgnModel()
        {
            return m_activeFile.Model;
        }
        public DgnFile GetActiveDgnFile()
        {
            return m_activeFile;
        }

        /// <summary>
        /// Does what the host does for one typed key-in: "mdl load NAME", "xy=X,Y[,Z]" in master
        /// units, "reset", "newfile" (a new empty design file becomes the active one), or a key-in of
        /// a loaded add-in.
        /// </summary>
        public void Keyin(string keyin)
        {
            string line = keyin.Trim();
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0].Equals("mdl", StringComparison.OrdinalIgnoreCase) && words[1].Equals("load", StringComparison.OrdinalIgnoreCase))
            {
                LoadAddIn(words);
            }
            else if (line.StartsWith("xy=", StringComparison.OrdinalIgnoreCase))
            {
                double[] values = line.Substring(3).Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                DPoint3d point = new DPoint3d(values[0], values[1], values.Length > 2 ? values[2] : 0.0);
                point.ScaleInPlace(GetActiveDgnModel().GetModelInfo().UorPerMaster);
                if (ActiveTool != null)
                    ActiveTool.DataButton(new DgnButtonEvent(point));
            }
            else if (line.Equals("reset", StringComparison.OrdinalIgnoreCase))
            {
                if (ActiveTool != null)
                    ActiveTool.ResetButton(new DgnButtonEvent(new DPoint3d()));
            }
            else if (line.Equals("newfile", StringComparison.OrdinalIgnoreCase))
            {
                m_activeFile = new DgnFile();
            }
            else
            {
                string command = m_keyins.Keys.FirstOrDefault(k => line.Equals(k, StringComparison.OrdinalIgnoreCase) ||
                    line.StartsWith(k + " ", StringComparison.OrdinalIgnoreCase));
                if (command == null)
                    Console.WriteLine("Unknown key-in: " + line);
                else
                    m_keyins[command].Invoke(null, new object[] { line.Substring(command.Length).Trim() });
            }
        }

        /// <summary>
        /// Loads the add-in's assembly from the program's folder, makes and runs its [AddIn] class,
        /// and reads the key-in table embedded in it as commands.xml.
        /// </summary>
        private void LoadAddIn(string[] words)
        {
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, words[2] + ".dll"));
            Type addInType = assembly.GetTypes().First(t => t.IsDefined(typeof(AddInAttribute), false));
            AddIn addIn = (AddIn)Activator.CreateInstance(addInType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero }, null);
            addIn.Start(words);
            using (Stream table = assembly.GetManifestResourceStream("commands.xml"))
            {
                foreach (XElement handler in XDocument.Load(table).Descendants().Where(e => e.Name.LocalName == "KeyinHandler"))
                {
                    string function = (string)handler.Attribute("Function");
                    int lastDot = function.LastIndexOf('.');
                    m_keyins[(string)handler.Attribute("Keyin")] = assembly.GetType(function.Substring(0, lastDot), true)
                        .GetMethod(function.Substring(lastDot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                }
            }
        }
    }

    /// <summary>
    /// Session-wide settings.
    /// </summary>
    public static class Settings
    {
        public static bool UseAnnotationScale { get; set; }

        /// <summary>
        /// The id of the active file's level of that name; a name that isn't there throws.
        /// </summary>
        public static LevelId GetLevelIdFromName(string name)
        {
            int index = Session.Instance.GetActiveDgnFile().LevelNames.IndexOf(name);
            if (index < 0)
                throw new ArgumentException("Level not found: " + name);
            return new LevelId(index + 1);
        }
    }
}

namespace Bentley.MstnPlatformNET.InteropServices
{
    /// <summary>
    /// A placeholder: the add-in imports this namespace but calls nothing in it.
    /// </summary>
    public static class InteropPlaceholder
    {
    }
}

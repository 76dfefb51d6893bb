// A plain stand-in for the host's .NET API (Bentley.DgnPlatformNET), written from this add-in's
// calls: the host can't be had here. A design file holds one model, which keeps its elements in a
// list instead of drawing them.
using System;
using System.Collections.Generic;

using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace Bentley.DgnPlatformNET
{
    #region Files, models and units
    /// <summary>
    /// A design file: its one model, its level table and its text styles.
    /// </summary>
    public class DgnFile
    {
        internal DgnFile()
        {
            Model = new DgnModel(this);
        }
        internal DgnModel Model { get; }
        /// <summary>
        /// The level table; a level's id is its place in the list plus one.
        /// </summary>
        public List<string> LevelNames { get; } = new List<string> { "Default" };
        /// <summary>
        /// The file's text styles: a new file has none, and the stand-in adds none.
        /// </summary>
        public IEnumerable<DgnTextStyle> GetTextStyles()
        {
            return new DgnTextStyle[0];
        }
    }

    /// <summary>
    /// A model: its settings and the elements added to it, in the order they were added.
    /// </summary>
    public class DgnModel
    {
        private readonly DgnFile m_dgnFile;
        private readonly ModelInfo m_modelInfo = new ModelInfo(10000.0, new UnitDefinition(1.0, 1.0));

        internal DgnModel(DgnFile dgnFile)
        {
            m_dgnFile = dgnFile;
        }
        public List<Element> Elements { get; } = new List<Element>();
        public ModelInfo GetModelInfo()
        {
            return m_modelInfo;
        }
        public DgnFile GetDgnFile()
        {
            return m_dgnFile;
        }
    }

    /// <summary>
    /// A model's units: UORs per master unit and the master unit itself.
    /// </summary>
    public class ModelInfo
    {
        private readonly UnitDefinition m_masterUnit;

        internal ModelInfo(double uorPerMaster, UnitDefinition masterUnit)
        {
            UorPerMaster = uorPerMaster;
            m_masterUnit = masterUnit;
        }
        public double UorPerMaster { get; }
        public UnitDefinition GetMasterUnit()
        {
            return m_masterUnit;
        }
    }

    /// <summary>
    /// A unit as the ratio Numerator / Denominator of metres.
    /// </summary>
    public class UnitDefinition
    {
        internal UnitDefinition(double numerator, double denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }
        public double Numerator { get; }
        public double Denominator { get; }
    }

    /// <summary>
    /// The id of a level in the file's level table.
    /// </summary>
    public struct LevelId
    {
        internal LevelId(int id)
        {
            Id = id;
        }
        public int Id { get; }
    }
    #endregion

    #region Symbology
    /// <summary>
    /// The standard line styles, numbered 0 to 7.
    /// </summary>
    public static class LineStyleManager
    {
        public static int GetNumberFromName(string name, DgnFile dgnFile)
        {
            int number;
            if (int.TryParse(name, out number) && number >= 0 && number <= 7)
                return number;
            throw new ArgumentException("Line style not found: " + name);
        }
    }

    /// <summary>
    /// Sets level, colour, line style and weight on an element; Apply sets only what was set.
    /// </summary>
    public class ElementPropertiesSetter
    {
        private LevelId? m_level;
        private uint? m_color;
        private int? m_lineStyle;
        private uint? m_weight;

        public void SetLevel(LevelId level)
        {
            m_level = level;
        }
        public void SetColor(uint color)
        {
            m_color = color;
        }
        public void SetLinestyle(int lineStyle, object lineStyleParams)
        {
            m_lineStyle = lineStyle;
        }
        public void SetWeight(uint weight)
        {
            m_weight = weight;
        }
        public void Apply(Element element)
        {
            if (m_level.HasValue)
                element.Level = m_level.Value;
            if (m_color.HasValue)
                element.Color = m_color.Value;
            if (m_lineStyle.HasValue)
                element.LineStyle = m_lineStyle.Value;
            if (m_weight.HasValue)
                element.Weight = m_weight.Value;
        }
    }
    #endregion

    #region Text
    /// <summary>
    /// A font, known by the number or the name it was asked for by.
    /// </summary>
    public class DgnFont
    {
        internal DgnFont(string name)
        {
            Name = name;
        }
        public string Name { get; }
    }

    public static class DgnFontManager
    {
        public static DgnFont GetFontByNumber(uint number, DgnFile dgnFile)
        {
            return new DgnFont(number.ToString());
        }
        public static DgnFont FindSystemFont(string name)
        {
            return new DgnFont(name);
        }
    }

    public enum TextStyleProperty
    {
        Font,
        Width,
        Height,
        Justification
    }

    public enum TextElementJustification
    {
        LeftTop = 0,
        LeftMiddle = 1,
        LeftBaseline = 2,
        CenterTop = 6,
        CenterMiddle = 7,
        CenterBaseline = 8,
        RightTop = 12,
        RightMiddle = 13,
        RightBaseline = 14
    }

    /// <summary>
    /// A text style: font, width and height in UORs, and justification.
    /// </summary>
    public class DgnTextStyle
    {
        public DgnTextStyle(string name, DgnFile dgnFile)
        {
        }
        internal DgnFont Font { get; private set; }
        internal double Width { get; private set; }
        internal double Height { get; private set; }
        internal TextElementJustification Justification { get; private set; }

        public void SetFontProperty(TextStyleProperty property, DgnFont font)
        {
            if (property != TextStyleProperty.Font)
                throw new ArgumentException(property + " is not a font property");
            Font = font;
        }
        public void SetProperty(TextStyleProperty property, double value)
        {
            if (property == TextStyleProperty.Width)
                Width = value;
            else if (property == TextStyleProperty.Height)
                Height = value;
            else
                throw new ArgumentException(property + " is not a double property");
        }
        public void SetProperty(TextStyleProperty property, uint value)
        {
            if (property != TextStyleProperty.Justification)
                throw new ArgumentException(property + " is not an integer property");
            Justification = (TextElementJustification)value;
        }
    }

    /// <summary>
    /// The properties of a text's characters: taken from the style when the block is made.
    /// </summary>
    public class RunProperties
    {
        internal RunProperties(DgnTextStyle style)
        {
            Font = style.Font;
            Width = style.Width;
            Height = style.Height;
        }
        internal DgnFont Font { get; }
        internal double Width { get; }
        internal double Height { get; }
        public uint Color { get; set; }
        public RunProperties Clone()
        {
            return (RunProperties)MemberwiseClone();
        }
    }

    /// <summary>
    /// The properties of a whole text block: its justification, taken from the style when made.
    /// </summary>
    public class TextBlockProperties
    {
        public TextBlockProperties(DgnTextStyle style, DgnModel model)
        {
            Justification = style.Justification;
        }
        internal TextElementJustification Justification { get; }
    }

    /// <summary>
    /// A text being built: the style as it was when the block was made, an origin and the text.
    /// </summary>
    public class TextBlock
    {
        public TextBlock(DgnTextStyle style, DgnModel model)
        {
            Model = model;
            Properties = new TextBlockProperties(style, model);
            RunProperties = new RunProperties(style);
            Text = "";
        }
        internal DgnModel Model { get; }
        internal DPoint3d Origin { get; private set; }
        internal TextBlockProperties Properties { get; private set; }
        internal RunProperties RunProperties { get; private set; }
        internal string Text { get; private set; }

        public void SetUserOrigin(DPoint3d origin)
        {
            Origin = origin;
        }
        public void SetProperties(TextBlockProperties properties)
        {
            Properties = properties;
        }
        public RunProperties GetRunPropertiesForAdd()
        {
            return RunProperties;
        }
        public void SetRunPropertiesForAdd(RunProperties runProperties)
        {
            RunProperties = runProperties;
        }
        public void AppendText(string text)
        {
            Text += text;
        }
    }
    #endregion

    #region Tools
    /// <summary>
    /// A transform to apply to an element.
    /// </summary>
    public class TransformInfo
    {
        public TransformInfo(DTransform3d transform)
        {
            Transform = transform;
        }
        public DTransform3d Transform { get; }
    }

    /// <summary>
    /// A button press in a view, at a point in UORs.
    /// </summary>
    public class DgnButtonEvent
    {
        internal DgnButtonEvent(DPoint3d point)
        {
            Point = point;
        }
        public DPoint3d Point { get; }
    }

    /// <summary>
    /// A tool that takes data points and resets; the session has at most one active tool.
    /// </summary>
    public abstract class DgnPrimitiveTool
    {
        protected DgnPrimitiveTool(int toolId, int prompt)
        {
        }
        public void InstallTool()
        {
            Session.Instance.ActiveTool = this;
            OnPostInstall();
        }
        protected virtual void ExitTool()
        {
            if (Session.Instance.ActiveTool == this)
                Session.Instance.ActiveTool = null;
        }
        protected virtual void OnPostInstall()
        {
        }
        protected abstract bool OnDataButton(DgnButtonEvent ev);
        protected virtual void OnDynamicFrame(DgnButtonEvent ev)
        {
        }
        protected abstract bool OnResetButton(DgnButtonEvent ev);
        protected abstract void OnRestartTool();

        internal bool DataButton(DgnButtonEvent ev)
        {
            return OnDataButton(ev);
        }
        internal bool ResetButton(DgnButtonEvent ev)
        {
            return OnResetButton(ev);
        }
    }

    public static class AccuSnap
    {
        public static bool SnapEnabled { get; set; }
    }
    #endregion
}

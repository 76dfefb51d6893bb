// A plain stand-in for the host's .NET API (Bentley.DgnPlatformNET.Elements), written from this
// add-in's calls: the host can't be had here. Elements keep their geometry in UORs and describe
// themselves in master units for the listing; nothing is drawn.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Bentley.GeometryNET;

namespace Bentley.DgnPlatformNET.Elements
{
    /// <summary>
    /// An element of a model, with its symbology.
    /// </summary>
    public abstract class Element
    {
        protected Element(DgnModel model)
        {
            Model = model;
            Level = new LevelId(1);
        }
        public DgnModel Model { get; }
        public LevelId Level { get; internal set; }
        public uint Color { get; internal set; }
        public int LineStyle { get; internal set; }
        public uint Weight { get; internal set; }

        public void AddToModel()
        {
            Model.Elements.Add(this);
        }
        public abstract void ApplyTransform(TransformInfo transform);

        /// <summary>
        /// The listing's line for the element: what it is, then its symbology.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}; level {1}, colour {2}, line style {3}, weight {4}", Describe(),
                Model.GetDgnFile().LevelNames[Level.Id - 1], Color, LineStyle, Weight);
        }
        protected abstract string Describe();
        protected string InMasterUnits(double uors)
        {
            return (uors / Model.GetModelInfo().UorPerMaster).ToString("0.######", CultureInfo.InvariantCulture);
        }
        protected string InMasterUnits(DPoint3d point)
        {
            return "(" + InMasterUnits(point.X) + ", " + InMasterUnits(point.Y) + ", " + InMasterUnits(point.Z) + ")";
        }
    }

    /// <summary>
    /// A straight line between two points.
    /// </summary>
    public class LineElement : Element
    {
        public LineElement(DgnModel model, Element template, DSegment3d segment)
            : base(model)
        {
            StartPoint = segment.StartPoint;
            EndPoint = segment.EndPoint;
        }
        public DPoint3d StartPoint { get; private set; }
        public DPoint3d EndPoint { get; private set; }

        public override void ApplyTransform(TransformInfo transform)
        {
            StartPoint = transform.Transform.Multiply(StartPoint);
            EndPoint = transform.Transform.Multiply(EndPoint);
        }
        protected override string Describe()
        {
            return "Line " + InMasterUnits(StartPoint) + " to " + InMasterUnits(EndPoint);
        }
    }

    /// <summary>
    /// A text element: its string, origin, rotation and the properties it was made with.
    /// </summary>
    public class TextHandlerBase : Element
    {
        private DMatrix3d m_orientation = DMatrix3d.Identity;

        private TextHandlerBase(TextBlock textBlock)
            : base(textBlock.Model)
        {
            Text = textBlock.Text;
            Origin = textBlock.Origin;
            Font = textBlock.RunProperties.Font;
            Width = textBlock.RunProperties.Width;
            Height = textBlock.RunProperties.Height;
            RunColor = textBlock.RunProperties.Color;
            Justification = textBlock.Properties.Justification;
        }
        public string Text { get; }
        public DPoint3d Origin { get; private set; }
        public DgnFont Font { get; }
        public double Width { get; }
        public double Height { get; }
        public uint RunColor { get; }
        public TextElementJustification Justification { get; }
        /// <summary>
        /// The rotation about the z axis, in degrees.
        /// </summary>
        public double Rotation
        {
            get { return System.Math.Atan2(m_orientation[1, 0], m_orientation[0, 0]) * 180.0 / System.Math.PI; }
        }

        public static TextHandlerBase CreateElement(Element template, TextBlock textBlock)
        {
            return new TextHandlerBase(textBlock);
        }
        public override void ApplyTransform(TransformInfo transform)
        {
            Origin = transform.Transform.Multiply(Origin);
            m_orientation = DMatrix3d.Multiply(transform.Transform.Matrix, m_orientation);
        }
        protected override string Describe()
        {
            return string.Format(CultureInfo.InvariantCulture, "Text \"{0}\" at {1}, font {2}, width {3}, height {4}, {5}, rotation {6:0.######}",
                Text, InMasterUnits(Origin), Font == null ? "default" : Font.Name, InMasterUnits(Width), InMasterUnits(Height),
                Justification, Rotation);
        }
    }

    /// <summary>
    /// A cell: a named group of elements with an origin.
    /// </summary>
    public class CellHeaderElement : Element
    {
        public CellHeaderElement(DgnModel model, string name, DPoint3d origin, DMatrix3d matrix, IList<Element> children)
            : base(model)
        {
            Name = name;
            Origin = origin;
            Children = children.ToList();
        }
        public string Name { get; }
        public DPoint3d Origin { get; private set; }
        public IList<Element> Children { get; }

        public override void ApplyTransform(TransformInfo transform)
        {
            Origin = transform.Transform.Multiply(Origin);
            foreach (Element child in Children)
                child.ApplyTransform(transform);
        }
        protected override string Describe()
        {
            return "Cell \"" + Name + "\" at " + InMasterUnits(Origin);
        }
    }
}

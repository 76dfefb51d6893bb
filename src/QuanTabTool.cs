/*
 * Builds a quantity tab as one cell from two pipe-delimited text files named in the add-in
 * settings, a grid-lines file and a text-data file, both read by the same record parser. PlaceTab
 * receives the picked corner in master units. LoadTabFile adds that offset to each record's
 * coordinates and scales the sum to UORs, and the collected lines and text become the cell's
 * children. The parser keeps state from line to line: S records set the properties for later
 * elements, X records change the shared text style, and L and T records emit elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace FenroNor
{
    public class QuanTabTool
    {
        /// <summary>
        /// The model the tab is built in; PlaceTab sets it to the active model on each call.
        /// </summary>
        private static DgnModel m_dgnModel;
        /// <summary>
        /// Midpoint X, in UORs, of the first line a LoadTabFile call creates. Because it is static,
        /// a text-data file without L records keeps the value left by the grid-lines file, which
        /// PlaceTab loads first.
        /// </summary>
        private static double m_centerX = 0.0;

        /// <summary>
        /// Picks the first text style defined in the design file; when the file has none, a new
        /// unnamed style bound to that file is used instead.
        /// </summary>
        private static DgnTextStyle GetTextStyle(DgnModel model)
        {
            foreach (DgnTextStyle style in model.GetDgnFile().GetTextStyles())
                return style;
            return new DgnTextStyle("", model.GetDgnFile());
        }
        private static List<Element> LoadTabFile(string fileName, DPoint3d originOffset)
        {
            List<Element> result = new List<Element>();
            // Inverts the UOR conversion to get UORs per master unit, the scale applied below to
            // every coordinate and text size.
            double uorPerMaster = 1.0 / QuanTabAddIn.UORConversion;
            try
            {
                using (StreamReader srIn = new StreamReader(fileName))
                {
                    ElementPropertiesSetter setter = new ElementPropertiesSetter();
                    // Fetched once per file; X records modify this same object, so their font,
                    // size and justification apply to every later T record in the file.
                    DgnTextStyle style = GetTextStyle(m_dgnModel);
                    // Color for text runs, kept from the last S record; a color column that fails
                    // to parse resets it to 0, because TryParse writes 0 on failure.
                    int inColor = 0;
                    // Rotation in degrees from the last X record whose rotation column parsed; 0
                    // means no transform is applied.
                    double dRotate = 0.0;
                    // Counts X records only: the first X (count 0) is the title, the second (count
                    // 1) precedes the tab number, whose T record sees count 2.
                    int iXRecordCount = 0;
                    while (!srIn.EndOfStream)
                    {
                        string inLine = srIn.ReadLine();
                        string[] recordColumn = inLine.Split('|');
                        if (recordColumn.Length == 0)
                            continue;

                        int iValue = 0;
                        // Records are dispatched on their first column; unknown tags, and lines
                        // too short for their record type, are skipped.
                        switch (recordColumn[0])
                        {
                            case "S": //Style
                                //specifies processing style
                                if (recordColumn.Length < 5) //S|Level|Color|Ltype|Lweight
                                    continue;

                                // Any failure while setting these properties is swallowed, and the
                                // setter keeps whatever it held from earlier records.
                                try
                                {
                                    //have to set these each time to avoid errors
                                    setter.SetLevel(Settings.GetLevelIdFromName(recordColumn[1]));
                                    if (int.TryParse(recordColumn[2], out inColor))
                                        setter.SetColor((uint)inColor);
                                    iValue = LineStyleManager.GetNumberFromName(recordColumn[3], Session.Instance.GetActiveDgnFile());
                                    setter.SetLinestyle(iValue, null);
                                    if (int.TryParse(recordColumn[4], out iValue))
                                        setter.SetWeight((uint)iValue);
                                }
                                catch (Exception)
                                { }
                                break;
                            case "L": //Line
                                //adds a line to the tab
                                if (recordColumn.Length < 5) //L|X1|Y1|X2|Y2
                                    continue;

                                double xStart, yStart, xEnd, yEnd;
                                if (double.TryParse(recordColumn[1], out xStart) && double.TryParse(recordColumn[2], out yStart) &&
                                    double.TryParse(recordColumn[3], out xEnd)   && double.TryParse(recordColumn[4], out yEnd))
                                {
                                    // Record coordinates are relative to the pick in master units.
                                    // Example: with the pick at (5, 2) and 10000 UORs per master
                                    // unit, L|0|0|0|-10 gives a line from (50000, 20000) to
                                    // (50000, -80000).
                                    DPoint3d startPoint = DPoint3d.Add(new DPoint3d(xStart, yStart), originOffset);
                                    startPoint.ScaleInPlace(uorPerMaster);
                                    DPoint3d endPoint = DPoint3d.Add(new DPoint3d(xEnd, yEnd), originOffset);
                                    endPoint.ScaleInPlace(uorPerMaster);
                                    LineElement newLine = new LineElement(m_dgnModel, null, new DSegment3d(startPoint, endPoint));
                                    if (newLine != null)
                                    {
                                        setter.Apply(newLine);
                                        result.Add(newLine);

                                        if (result.Count == 1) //this is the center vertical line
                                            m_centerX = (startPoint.X + endPoint.X) / 2;
                                    }
                                }
                                break;
                            case "T": //Text
                                //adds text to the tab
                                if (recordColumn.Length < 4) //T|X|Y|TheText
                                    continue;

                                // If either coordinate fails to parse, the text stays at the zero
                                // point, without the pick offset.
                                DPoint3d textStart = new DPoint3d();
                                double xText, yText;
                                if (double.TryParse(recordColumn[1], out xText) && double.TryParse(recordColumn[2], out yText))
                                {
                                    textStart = DPoint3d.Add(new DPoint3d(xText, yText), originOffset);
                                    textStart.ScaleInPlace(uorPerMaster);
                                }
                                if (iXRecordCount == 2) //this is the Tab Number, so center it on the vertical line
                                    textStart.X = m_centerX;
                                TextBlock textBlock = new TextBlock(style, m_dgnModel);
                                textBlock.SetUserOrigin(textStart);
                                TextBlockProperties tbProps = new TextBlockProperties(style, m_dgnModel);
                                textBlock.SetProperties(tbProps);
                                RunProperties tp = textBlock.GetRunPropertiesForAdd().Clone();
                                tp.Color = (uint)inColor;
                                textBlock.SetRunPropertiesForAdd(tp);
                                string text = recordColumn[3];
                                // Backslashes in non-blank text are replaced with "%%"; blank text
                                // is appended unchanged.
                                if (!string.IsNullOrWhiteSpace(text))
                                    text = recordColumn[3].Replace("\\", "%%");
                                textBlock.AppendText(text);
                                TextHandlerBase textHandler = TextHandlerBase.CreateElement(null, textBlock);
                                if (dRotate != 0)
                                {
                                    // Rotates about the Z axis (index 2) through the text origin,
                                    // so the text turns in place.
                                    DTransform3d transform = DTransform3d.FromMatrixAndFixedPoint(DMatrix3d.Rotation(2, Angle.FromDegrees(dRotate)), textStart);
                                    textHandler.ApplyTransform(new TransformInfo(transform));
                                }
                                setter.Apply(textHandler);
                                result.Add(textHandler);
                                break;
                            case "X": //extended data for Text values
                                //sets text parameters
                                if (recordColumn.Length < 6) //X|FontNumberOrName|TextWidthOrSize|TextHeight|Justification=0|Rotation=0
                                    continue;

                                try
                                {
                                    DgnFont newFont = null;
                                    // A numeric first column is taken as a font number in the
                                    // active file, and anything else is looked up as a system font
                                    // by its trimmed name. A font that is not found leaves the
                                    // style's font as it was.
                                    if (int.TryParse(recordColumn[1], out iValue)) //font number
                                        newFont = DgnFontManager.GetFontByNumber((uint)iValue, Session.Instance.GetActiveDgnFile());
                                    else //font "name" (actually the full typeface)
                                        newFont = DgnFontManager.FindSystemFont(recordColumn[1].Trim());
                                    if (newFont != null)
                                    {
                                        style.SetFontProperty(TextStyleProperty.Font, newFont);
                                    }
                                }
                                catch
                                { }
                                double size;
                                if (double.TryParse(recordColumn[2], out size))
                                {
                                    // Width and height are given in master units and stored in
                                    // UORs; for example, 0.25 with 10000 UORs per master unit
                                    // becomes 2500.
                                    size = size * uorPerMaster;
                                    style.SetProperty(TextStyleProperty.Width, size);
                                }
                                if (double.TryParse(recordColumn[3], out size))
                                {
                                    size = size * uorPerMaster;
                                    style.SetProperty(TextStyleProperty.Height, size);
                                }
                                // Unknown justification codes fall back to LeftBaseline, and the
                                // first X record overrides whatever was decoded.
                                TextElementJustification justification = DecodeJustification(recordColumn[4]);
                                if (iXRecordCount == 0) //the Title
                                    justification = TextElementJustification.CenterMiddle;
                                style.SetProperty(TextStyleProperty.Justification, (uint)justification);
                                // A rotation column that does not parse leaves the previous
                                // rotation in force.
                                if (double.TryParse(recordColumn[5], out size))
                                    dRotate = size;

                                // Counted even when font, size or rotation fail to parse, so
                                // position among the X records alone decides the title and tab
                                // number handling.
                                iXRecordCount++;
                                break;
                            default:
                                continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept; PlaceTab rewraps it the same way, and the tool shows
                // it in a message box.
                throw new Exception(ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Maps the numeric justification codes of X records: 0, 1 and 2 are left top, middle and
        /// baseline, 6, 7 and 8 centre, and 12, 13 and 14 right. Any other code, including an empty
        /// column, gives LeftBaseline.
        /// </summary>
        private static TextElementJustification DecodeJustification(string justificationNumber)
        {
            switch (justificationNumber)
            {
                case "0":
                    return TextElementJustification.LeftTop;
                case "6":
                    return TextElementJustification.CenterTop;
                case "12":
                    return TextElementJustification.RightTop;
                case "1":
                    return TextElementJustification.LeftMiddle;
                case "7":
                    return TextElementJustification.CenterMiddle;
                case "13":
                    return TextElementJustification.RightMiddle;
                case "2":
                    return TextElementJustification.LeftBaseline;
                case "8":
                    return TextElementJustification.CenterBaseline;
                case "14":
                    return TextElementJustification.RightBaseline;
                default:
                    return TextElementJustification.LeftBaseline;
            }
        }
        /// <summary>
        /// Expects the corner in master units. Loads the grid lines before the text data, so the
        /// first grid line sets the center used for the tab number. It then wraps everything in one
        /// unnamed cell with no rotation and adds it to the active model.
        /// </summary>
        public static void PlaceTab(DPoint3d TopLeftPoint)
        {
            Settings.UseAnnotationScale = false;
            m_dgnModel = Session.Instance.GetActiveDgnModel();

            List<Element> createdElements = new List<Element>();

            //grid lines file
            string gridLinesFilename = Path.Combine(QuanTabAddIn.GetSettingFromDLLConfig("TabFilesFolder"), QuanTabAddIn.GetSettingFromDLLConfig("TabGridLinesFile"));
            // If either setting is missing, both come back empty and so does the combined path;
            // File.Exists then returns false, and the exception names an empty path.
            if (!File.Exists(gridLinesFilename))
                throw new FileNotFoundException("Tab Grid Line file not found (" + gridLinesFilename + ")");
            try
            {
                createdElements.AddRange(LoadTabFile(gridLinesFilename, TopLeftPoint));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            //text data file
            string textDataFilename = Path.Combine(QuanTabAddIn.GetSettingFromDLLConfig("TabFilesFolder"), QuanTabAddIn.GetSettingFromDLLConfig("TabTextDataFile"));
            if (!File.Exists(textDataFilename))
                throw new FileNotFoundException("Tab Text Data file not found (" + textDataFilename + ")");
            try
            {
                createdElements.AddRange(LoadTabFile(textDataFilename, TopLeftPoint));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            // Nothing reaches the model if either file fails, because the cell is added only after
            // both have loaded.
            // The cell's origin is the pick in UORs, like the elements in it.
            DPoint3d cellOrigin = TopLeftPoint;
            // Example: a pick of (5, 2) with 10000 UORs per master unit puts the origin at (50000,
            // 20000).
            cellOrigin.ScaleInPlace(1.0 / QuanTabAddIn.UORConversion);
            CellHeaderElement newTab = new CellHeaderElement(m_dgnModel, "", cellOrigin, DMatrix3d.Identity, createdElements);
            if (newTab != null)
                newTab.AddToModel();
        }
    }
}

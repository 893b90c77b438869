using System;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Welvidor.ACADUtils;
using Xunit;
using Zenrobex.BusinessLogic;
using Zenrobex.BusinessLogic.Models;

// The tests share the stand-in drawing, the console and the log.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenrobex.Tests
{
    /// <summary>
    /// Drawing entities made through the AutoCAD stand-in, carrying element data as
    /// ApplicationSelializer stores it.
    /// </summary>
    static class Drawing
    {
        /// <summary>
        /// Returns the new line's handle, which later serves as the typed selection and the XData
        /// key; without elementData the line carries no element and should not appear in any row.
        /// </summary>
        public static string AddEntity(string elementData = null)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Line line = new Line(new Point3d(0, 0, 0), new Point3d(1000, 0, 0));
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                BlockTable table = (BlockTable)trans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                modelSpace.AppendEntity(line);
                trans.AddNewlyCreatedDBObject(line, true);
                trans.Commit();
            }
            // XData is written by handle once the transaction has committed the line into the
            // drawing.
            if (elementData != null)
                XDataUtils.SetXData(line.Handle.ToString(), AppConstants.XDataApplicationName, AppConstants.XDataVariableName, elementData);
            return line.Handle.ToString();
        }

        /// <summary>The {"ObjectType":"..."},{json} line of an element; more adds the subclass's members.</summary>
        public static string Element(ProductTypes type, double width, double depth, double length, bool roof = false, string more = "")
        {
            // Doubled braces are literal JSON braces, and the invariant culture keeps decimal
            // points under any thread culture. For Corner(true, false) the result holds mDepth
            // 210, mLength 260, mWidth 350. more goes in before the closing brace, so it must
            // start with a comma.
            return string.Format(CultureInfo.InvariantCulture,
                "{{\"ObjectType\":\"{0}\"}},{{\"mDepth\":{1},\"mElectricity\":false,\"mElectricityWidth\":0,\"mInsulationType\":\"EI30\"," +
                "\"mLength\":{2},\"mProductType\":{3},\"mRoofInstallation\":{4},\"mWidth\":{5}{6}}}",
                type, depth, length, (int)type, roof ? "true" : "false", width, more);
        }

        /// <summary>
        /// Fixed at 350 wide and 170 deep. The base roof flag stays false, and roofOnVertical is
        /// written to its own field next to mIsOnFloor.
        /// </summary>
        public static string Vertical(double length, bool onFloor, bool roofOnVertical)
        {
            return Element(ProductTypes.VerticalElement, 350, 170, length, false,
                string.Format(",\"RoofInstallationVerticalElem\":{0},\"mIsOnFloor\":{1}", roofOnVertical ? "true" : "false", onFloor ? "true" : "false"));
        }

        /// <summary>
        /// A vertical element with length 390 and mIsConnectElement set. Its connect width and
        /// depth become the sizes the export shows in the row name.
        /// </summary>
        public static string Connect(double connectWidth, double connectDepth)
        {
            return Element(ProductTypes.VerticalElement, 350, 170, 390, false,
                string.Format(CultureInfo.InvariantCulture, ",\"mConnectElementDepth\":{0},\"mConnectElementWidth\":{1},\"mIsConnectElement\":true", connectDepth, connectWidth));
        }

        /// <summary>
        /// Both corner kinds are 350 wide, 210 deep and 260 long; only the product type and the
        /// roof flag differ.
        /// </summary>
        public static string Corner(bool isCornerIn, bool roof)
        {
            return Element(isCornerIn ? ProductTypes.CornerInElement : ProductTypes.CornerOutElement, 350, 210, 260, roof);
        }

        /// <summary>Runs MOELBOM's export with the selection typed in; the sheet's rows, or null when no workbook was made.</summary>
        public static string[] ExportBillOfMaterials(string selection)
        {
            // Deleting first means a file found afterwards was written by this export, not left
            // from an earlier one.
            File.Delete("Book1.txt");
            // The newline ends the selection prompt's input line.
            Console.SetIn(new StringReader(selection + "\n"));
            new ExportBOMtoExcel().Export();
            return File.Exists("Book1.txt") ? File.ReadAllLines("Book1.txt") : null;
        }
    }
}

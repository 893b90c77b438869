/*
 * Builds a bill-of-materials worksheet in Excel from house elements the user picks in AutoCAD.
 * Export drives the run: it fills mProducts through the selector, switches the thread culture,
 * then writes one block per element kind, each a list of green summary rows appended at mRow. Each
 * block sorts its elements with a comparer whose keys match that block's group-break test, so
 * every run of equal keys becomes one row. Horizontal rows also fold in the lengths of matching
 * corner and connect elements, and a negative result raises a flag that ExportComments turns into
 * a warning note. FormatExcel and ExportComments must run last, since both rely on the final mRow.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Microsoft.Office.Interop.Excel;
using Welvidor.ACADUtils;
using Zenrobex.BusinessLogic.Models;
using Welvidor.Utils;

namespace Zenrobex.BusinessLogic
{
    public partial class ExportBOMtoExcel
    {
        #region Attributes
        private Application mExcelApp;
        /// <summary>
        /// Represents an Excel workbook.
        /// </summary>
        private Workbook mExcelWorkbook;
        /// <summary>
        /// Sheet that every cell write and format call targets; GetRange, FormatExcel and
        /// SetGreenRowBackground all read it.
        /// </summary>
        private Worksheet mExcelWorksheet;
        /// <summary>
        /// Represents the current row
        /// </summary>
        private uint mRow = 1;
        /// <summary>
        /// Represents the current column.
        /// </summary>
        private uint mCol = 1;
        /// <summary>
        /// Rightmost column touched by the borders and the green fill; nine matches the vertical
        /// rows, which use columns 1 through 9 with the floor count last.
        /// </summary>
        private uint mColMax = 9;
        /// <summary>
        /// Represents the black color index in MS Excel.
        /// </summary>
        private Int32 mBlackColorIndex = 1;
        /// <summary>
        /// Represents the green color index in MS Excel.
        /// </summary>
        private Int32 mGreenColorIndex = 4;
        /// <summary>
        /// Elements picked by the user; each SelectObjectsForBOM call replaces the list, and every
        /// export method and the corner/connect length lookup read it.
        /// </summary>
        private List<Zenrobex.BusinessLogic.Models.ZenrobexElement> mProducts = new List<Zenrobex.BusinessLogic.Models.ZenrobexElement>();

        /// <summary>
        /// Set when a horizontal group's adjusted length goes below zero; ExportComments prints the
        /// warning once and then clears it.
        /// </summary>
        private bool mShowNegativeValueComment = false;

        #endregion Attributes

        #region Private methods

        /// <summary>
        /// Returns the elements matching findPred, cast to T and sorted by Width, then Depth,
        /// Electricity and RoofInstallation. The predicates passed in test the exact runtime type,
        /// so the Cast succeeds. Because the group-break tests in the export methods compare these
        /// same four keys, equal elements end up next to each other and fold into one row.
        /// </summary>
        private List<T> GetAllOf<T>(Predicate<Zenrobex.BusinessLogic.Models.ZenrobexElement> findPred) where T : Zenrobex.BusinessLogic.Models.ZenrobexElement
        {
            List<T> retVal = mProducts.FindAll(findPred).Cast<T>().ToList();
            // Null entries sort before non-null ones, and two nulls compare equal.
            retVal.Sort((first, second) => {
                int compareVal = 0;
                if (first == null && second == null)
                {
                    return 0;
                }
                if (first != null && second == null)
                {
                    return 1;
                }
                if (first == null && second != null)
                {
                    return -1;
                }

                // Each later key is consulted only while the earlier ones tie; e.g. widths 100 and
                // 100 with depths 200 and 150 are ordered by depth, so the 150 one comes first.
                compareVal = first.Width.CompareTo(second.Width);

                if (compareVal == 0)
                {
                    compareVal = first.Depth.CompareTo(second.Depth);
                }
                if (compareVal == 0)
                {
                    compareVal = first.Electricity.CompareTo(second.Electricity);
                }
                if (compareVal == 0)
                {
                    compareVal = first.RoofInstallation.CompareTo(second.RoofInstallation);
                }
                return compareVal;
            });
            return retVal;
        }

        /// <summary>
        /// Same as GetAllOf, but orders connect verticals by ConnectElementWidth,
        /// ConnectElementDepth, Electricity, then RoofInstallation.
        /// </summary>
        private List<VerticalElement> GetAllOfVerticalsSortByConnect(Predicate<Zenrobex.BusinessLogic.Models.ZenrobexElement> findPred)
        {
             List<VerticalElement> retVal = mProducts.FindAll(findPred).Cast<VerticalElement>().ToList();
             retVal.Sort((first, second) =>
             {
                 int compareVal = 0;
                 if (first == null && second == null)
                 {
                     return 0;
                 }
                 if (first != null && second == null)
                 {
                     return 1;
                 }
                 if (first == null && second != null)
                 {
                     return -1;
                 }

                 compareVal = first.ConnectElementWidth.CompareTo(second.ConnectElementWidth);

                 if (compareVal == 0)
                 {
                     compareVal = first.ConnectElementDepth.CompareTo(second.ConnectElementDepth);
                 }
                 if (compareVal == 0)
                 {
                     compareVal = first.Electricity.CompareTo(second.Electricity);
                 }
                 if (compareVal == 0)
                 {
                     compareVal = first.RoofInstallation.CompareTo(second.RoofInstallation);
                 }
                 return compareVal;
             });
             return retVal;
        }
        
        /// <summary>
        /// Lets the user select modular house objects for the bill of materials.
        /// </summary>
        private void SelectObjectsForBOM()
        {
            SelectorRetVal selRetVal = SelectorRetVal.OK;
            mProducts = ElementsSelector.SelectZenrobexElements("Select elements for the bill of materials:", ref selRetVal, false);
        }

        /// <summary>
        /// Returns a range object corresponding to the row and the column given.
        /// </summary>
        /// <param name="row">Row number.</param>
        /// <param name="col">Col number.</param>
        /// <returns>The range of excel cell.</returns>
        private Range GetRange(uint row, uint col)
        {
            // Cells is 1-based, so (1, 1) is cell A1; the cast exposes Value2 and Font on the
            // returned cell.
            return (Range)mExcelWorksheet.Cells[row, col];
        }

        /// <summary>
        /// Format exported cell ranges.
        /// </summary>
        private void FormatExcel()
        {
            // Borders cover the block from A1 to the last written row and column mColMax; this
            // runs before ExportComments, so the footnotes written afterwards stay outside the
            // bordered block.
            Range range = mExcelWorksheet.Range[(Range)mExcelWorksheet.Cells[1, 1], (Range)mExcelWorksheet.Cells[mRow, mColMax]];
            range.Borders.ColorIndex = mBlackColorIndex;
            range.Columns.AutoFit();
        }

        private void SetGreenRowBackground()
        {
            // Colors columns 1 to mColMax of the current row, so callers invoke it only after
            // moving mRow to the row they have just written.
            Range range = mExcelWorksheet.Range[(Range)mExcelWorksheet.Cells[mRow, 1], (Range)mExcelWorksheet.Cells[mRow, mColMax]];
            range.Interior.ColorIndex = mGreenColorIndex;
        }

        /// <summary>
        /// Writes "InsulationType/ElectricityWidth" into the current column only for electric
        /// elements; it does not advance mCol, so each caller steps past that column itself, which
        /// leaves it empty for non-electric groups.
        /// </summary>
        private void ExportElectricity(Zenrobex.BusinessLogic.Models.ZenrobexElement product)
        {
            if (product.Electricity)
            {
                GetRange(mRow, mCol).Value2 = product.InsulationType + "/" + product.ElectricityWidth.ToString();
            }
        }

        /// <summary>
        /// Cuts the distances from vert and connect values for horizontal elem to make 
        /// sure that real horizontal elements won't be too long
        /// </summary>
        private double CalculateHorizontalLengthsOfCornerAndConnect(HorizontalElement he)
        {
            // Sums the lengths of corner elements and connect verticals that share this
            // horizontal's Width, Electricity and RoofInstallation and its Depth (for connect
            // verticals, Depth or ConnectElementDepth), then removes the fixed part each of them
            // takes up.
            double totalLength = 0;
            double cornerCnt=0;
            double vertCnt = 0;
            foreach(ZenrobexElement it in mProducts.Where( it => 
                                                            ((it.GetType()== typeof(CornerElement))||
                                                            (it.GetType() == typeof(VerticalElement) && (it as VerticalElement).IsConnectElement))
                                                            && it.Width == he.Width
                                                            && (it.Depth == he.Depth || (it.GetType() == typeof(VerticalElement) && (it as VerticalElement).IsConnectElement && (it as VerticalElement).ConnectElementDepth == he.Depth))
                                                            && it.Electricity == he.Electricity
                                                            && it.RoofInstallation == he.RoofInstallation))
            {
                if (it.GetType() == typeof(CornerElement))
                {
                    cornerCnt++;
                    // A corner counts twice, once per leg, matching the two fixed leg lengths
                    // taken off below.
                    totalLength += 2 * it.Length;
                }
                if (it.GetType() == typeof(VerticalElement))
                {
                    vertCnt++;
                    totalLength += it.Length;
                }
            }
            // Example: one corner of Length 1500 and one connect of Length 1300 give 3000 + 1300,
            // minus 2 * CornerElementLength + ConnectElementLength. The result can be negative,
            // which the caller checks.
            totalLength -= cornerCnt * 2 * AppConstants.CornerElementLength + vertCnt * AppConstants.ConnectElementLength;
            return totalLength;
        }

        /// <summary>
        /// Export horizontal elements to Excel.
        /// </summary>
        private void ExportHorizontalElements()
        {
            // Only exact HorizontalElement instances are taken, sorted so each
            // Width/Depth/Electricity/RoofInstallation run is contiguous.
            List<HorizontalElement> horizontals = GetAllOf<HorizontalElement>(item => item.GetType() == typeof(HorizontalElement));
            int elementsCnt = 0;
            int realElementsCnt = 0;
            int electricElementCnt = 0;
            int totalLength = 0;
            int intLength = 0;

            Dictionary<int, int> numbersWithLengths = new Dictionary<int, int>();
            Dictionary<int, int> numbersWithLengthsElElements = new Dictionary<int, int>();
            int tempVal = 0;

            for (int i = 0; i < horizontals.Count; i++)
            {
                elementsCnt++;
                realElementsCnt++;
                if (horizontals[i].ElectricDevice)
                {
                    electricElementCnt++;
                }

                // Each length is rounded up to a whole unit before summing, so 1200.2 and 800 add
                // up to 1201 + 800 = 2001.
                intLength = (int)Math.Ceiling(horizontals[i].Length);
                if (numbersWithLengths.TryGetValue(intLength, out tempVal))
                {
                    numbersWithLengths[intLength]+=1;
                }
                else
                {
                    numbersWithLengths[intLength] = 1;
                }
                totalLength += intLength;

                if (!numbersWithLengthsElElements.TryGetValue(intLength, out tempVal))
                {
                    numbersWithLengthsElElements[intLength] = 0;
                }
                if (horizontals[i].ElectricDevice)
                {
                    numbersWithLengthsElElements[intLength] += 1;
                }


                // A group closes on the last element or when the next one differs in any sort key;
                // the row is then written from the totals gathered since the previous close.
                if (i == horizontals.Count - 1 || (i < horizontals.Count - 1 &&
                    (horizontals[i].Width != horizontals[i + 1].Width || horizontals[i].Depth != horizontals[i + 1].Depth || horizontals[i].Electricity != horizontals[i + 1].Electricity || horizontals[i].RoofInstallation != horizontals[i + 1].RoofInstallation)))
                {
                    // The corner/connect remainder is added once per group rather than per
                    // element, and it is rounded up like the element lengths.
                    totalLength += (int)Math.Ceiling(CalculateHorizontalLengthsOfCornerAndConnect(horizontals[i]));
                    if (totalLength < 0)
                    {
                        mShowNegativeValueComment = true;
                    }

                    mRow++;
                    mCol = 1;
                    // Columns: 1 label, 2 left empty, 3 full-element count with the "*" that the
                    // footnote explains, 4 total length, 5 electricity, 6 electric-device count, 7
                    // element count, 8 roof mark.
                    GetRange(mRow, mCol++).Value2 = String.Format("Horizontal ({0}x{1})", horizontals[i].Depth, horizontals[i].Width);
                    mCol++;
                    //Model changed so full element length is always 2450
                    GetRange(mRow, mCol++).Value2 = ((int)Math.Ceiling(totalLength / AppConstants.MaxElementLength)).ToString() + "*";
                    GetRange(mRow, mCol++).Value2 = totalLength.ToString();

                    ExportElectricity(horizontals[i]);
                    mCol++;
                    GetRange(mRow, mCol++).Value2 = electricElementCnt > 0 ? electricElementCnt.ToString() : "";
                    GetRange(mRow, mCol++).Value2 = realElementsCnt > 0 ? realElementsCnt.ToString() : "";
                    GetRange(mRow, mCol++).Value2 = horizontals[i].RoofInstallation ? "X" : "";
                    SetGreenRowBackground();

                    // Without this reset the next row's totals would also include this group's
                    // elements.
                    elementsCnt = 0;
                    electricElementCnt = 0;
                    totalLength = 0;
                    realElementsCnt = 0;

                    numbersWithLengths.Clear();
                    numbersWithLengthsElElements.Clear();
                }
            }
        }

        /// <summary>
        /// Export vertical elements to Excel.
        /// </summary>
        private void ExportVerticalElements()
        {
            // Connect verticals are left out here because ExportConnectElements reports them under
            // their own connect dimensions.
            List<VerticalElement> verticals = GetAllOf<VerticalElement>(item => item.GetType() == typeof(VerticalElement) && !(item as VerticalElement).IsConnectElement); 
            int elementsCnt = 0;
            int realElementsCnt = 0;
            int electricElementCnt = 0;
            int totalLength = 0;
            int floorElementsCount = 0;
            int intLength=0;

            Dictionary<int, int> numbersWithLengths = new Dictionary<int, int>();
            Dictionary<int, int> numbersWithLengthsElElements = new Dictionary<int, int>();
            int tempVal = 0;

            for (int i = 0; i < verticals.Count; i++)
            {
                elementsCnt++;
                realElementsCnt++;
                if (verticals[i].ElectricDevice)
                {
                    electricElementCnt++;
                }
                // IsOnFloor elements are counted separately for column 9, which only vertical rows
                // fill.
                if (verticals[i].IsOnFloor)
                {
                    floorElementsCount++;
                }
                intLength= (int)Math.Ceiling(verticals[i].Length);
                if (numbersWithLengths.TryGetValue(intLength, out tempVal))
                {
                    numbersWithLengths[intLength] += 1;
                }
                else
                {
                    numbersWithLengths[intLength] = 1;
                }
                totalLength += intLength;

                if (!numbersWithLengthsElElements.TryGetValue(intLength, out tempVal))
                {
                    numbersWithLengthsElElements[intLength] = 0;
                }
                if (verticals[i].ElectricDevice)
                {
                    numbersWithLengthsElElements[intLength] += 1;
                }

                if (i == verticals.Count - 1 || (i < verticals.Count - 1 &&
                    (verticals[i].Width != verticals[i + 1].Width || verticals[i].Depth != verticals[i + 1].Depth || verticals[i].Electricity != verticals[i + 1].Electricity || verticals[i].RoofInstallation != verticals[i + 1].RoofInstallation)))
                {
                    mRow++;
                    mCol = 1;
                    GetRange(mRow, mCol++).Value2 = String.Format("Vertical ({0}x{1})", verticals[i].Depth, verticals[i].Width);
                    mCol++;
                    //Model changed so full element length is always 2450
                    GetRange(mRow, mCol++).Value2 = ((int)Math.Ceiling(totalLength / AppConstants.MaxElementLength)).ToString() + "*";
                    GetRange(mRow, mCol++).Value2 = totalLength.ToString();

                    ExportElectricity(verticals[i]);
                    mCol++;
                    GetRange(mRow, mCol++).Value2 = electricElementCnt > 0 ? electricElementCnt.ToString() : "";
                    GetRange(mRow, mCol++).Value2 = realElementsCnt > 0 ? realElementsCnt.ToString() : "";
                    // The roof mark comes from RoofInstallationVerticalElem of the group's last
                    // element, while the grouping itself compares RoofInstallation.
                    GetRange(mRow, mCol++).Value2 = verticals[i].RoofInstallationVerticalElem ? "X" : "";
                    // Written as a number rather than a string, unlike the other counts.
                    GetRange(mRow, mCol++).Value2 = floorElementsCount;
                    SetGreenRowBackground();

                    elementsCnt = 0;
                    electricElementCnt = 0;
                    totalLength = 0;
                    realElementsCnt = 0;
                    floorElementsCount = 0;
                    numbersWithLengths.Clear();
                    numbersWithLengthsElElements.Clear();
                }
            }
        }

        /// <summary>
        /// Export connect elements to Excel.
        /// </summary>
        private void ExportConnectElements()
        {
            // Sorted by connect dimensions and electricity, and the group breaks below compare the
            // same keys, so each row holds one connect type.
            List<VerticalElement> connect = GetAllOfVerticalsSortByConnect(item => item.GetType() == typeof(VerticalElement) && (item as VerticalElement).IsConnectElement);
            // Both counters track the same elements; conElemCnt feeds the count column and the
            // total, realElementsCnt feeds column 7.
            int conElemCnt = 0;
            int realElementsCnt = 0;
            for (int i = 0; i < connect.Count; i++)
            {
                conElemCnt++;
                realElementsCnt++;

                if (i == connect.Count - 1 || (i < connect.Count - 1 &&
                    (connect[i].ConnectElementWidth != connect[i + 1].ConnectElementWidth || connect[i].ConnectElementDepth != connect[i + 1].ConnectElementDepth || connect[i].Electricity != connect[i + 1].Electricity || connect[i].RoofInstallation != connect[i + 1].RoofInstallation)))
                {
                    mRow++;
                    mCol = 1;
                    GetRange(mRow, mCol++).Value2 = String.Format("Connect ({0}x{1})", connect[i].ConnectElementDepth, connect[i].ConnectElementWidth);
                    // Column layout differs from horizontals: 2 fixed length, 3 count, 4 length
                    // times count, 5 electricity, 6 empty, 7 count, 8 roof mark.
                    GetRange(mRow, mCol++).Value2 = AppConstants.ConnectElementLength.ToString();
                    GetRange(mRow, mCol++).Value2 = conElemCnt.ToString();
                    // e.g. three connects give 3 * ConnectElementLength, and the int cast drops
                    // any fraction.
                    GetRange(mRow, mCol++).Value2 = ((int)(AppConstants.ConnectElementLength * conElemCnt)).ToString();
                    ExportElectricity(connect[i]);
                    mCol++;
                    mCol++;
                    GetRange(mRow, mCol++).Value2 = realElementsCnt > 0 ? realElementsCnt.ToString() : "";
                    GetRange(mRow, mCol++).Value2 = connect[i].RoofInstallation ? "X" : "";
                    SetGreenRowBackground();

                    conElemCnt = 0;
                    realElementsCnt = 0;
                }
            }
        }

        /// <summary>
        /// Export corner elements to Excel.
        /// </summary>
        private void ExportCornerElements(Boolean IsCornerIn)
        {
            // Called once for inner and once for outer corners; the ProductType filter keeps the
            // two kinds in separate blocks.
            List<CornerElement> corners = GetAllOf<CornerElement>(item => item.GetType() == typeof(CornerElement) && (item as CornerElement).ProductType == (IsCornerIn ? ProductTypes.CornerInElement : ProductTypes.CornerOutElement));
            int cornerElemCnt = 0;
            int realElementsCnt = 0;
            for (int i = 0; i < corners.Count; i++)
            {
                cornerElemCnt++;
                realElementsCnt++;

                if (i == corners.Count - 1 || (i < corners.Count - 1 &&
                    (corners[i].Width != corners[i + 1].Width || corners[i].Depth != corners[i + 1].Depth || corners[i].Electricity != corners[i + 1].Electricity || corners[i].RoofInstallation != corners[i + 1].RoofInstallation)))
                {
                    mRow++;
                    mCol = 1;
                    GetRange(mRow, mCol++).Value2 = String.Format("Corner-{0} ({1}x{2})", IsCornerIn ? "in" : "out", corners[i].Depth, corners[i].Width);
                    // Corners use the same fixed 1225 length as connect elements, CornerElementLength
                    // on each leg; CalculateHorizontalLengthsOfCornerAndConnect subtracts it per corner.
                    GetRange(mRow, mCol++).Value2 = (2 * AppConstants.CornerElementLength).ToString();
                    GetRange(mRow, mCol++).Value2 = cornerElemCnt.ToString();
                    // The total is two legs per corner times the corner count, truncated to int.
                    GetRange(mRow, mCol++).Value2 = ((int)(2 * AppConstants.CornerElementLength * cornerElemCnt)).ToString();
                    ExportElectricity(corners[i]);
                    mCol++;
                    mCol++;
                    GetRange(mRow, mCol++).Value2 = realElementsCnt > 0 ? realElementsCnt.ToString() : "";
                    GetRange(mRow, mCol++).Value2 = corners[i].RoofInstallation ? "X" : "";                    
                    SetGreenRowBackground();

                    cornerElemCnt = 0;
                    realElementsCnt = 0;
                }
            }
        }

        /// <summary>
        /// Writes the footnotes in column 3 below the table; the first += 2 leaves one empty row
        /// under the last group.
        /// </summary>
        private void ExportComments()
        {
            mRow += 2;
            GetRange(mRow, 3).Value2 = "*) Number of full elements of 2450mm.";
            if (mShowNegativeValueComment)
            {
                mRow += 2;
                GetRange(mRow, 3).Value2 = "Horizontal elem total length is negative. Please make sure that you have connected all corner/connect elements to horizontal elements.";
                GetRange(mRow, 3).Font.Bold = true;
                // Clearing the flag keeps the warning from repeating on a later Export unless a
                // new negative group appears.
                mShowNegativeValueComment = false;
            }
        }

        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Runs the whole export, and returns without touching Excel when nothing was selected.
        /// </summary>
        public void Export()
        {
            System.Globalization.CultureInfo cultureBackup = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                SelectObjectsForBOM();
                if (mProducts.Count == 0)
                {
                    return;
                }
                // A fixed en-US culture makes numbers converted with ToString use a period as the
                // decimal separator whatever the user's settings; the saved culture is restored on
                // both the normal and the exception path.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

                // Order matters: Excel must be set up before rows are written, and the blocks are
                // appended in this order, horizontals first.
                InitializeExcel();
                ExportHorizontalElements();
                ExportVerticalElements();
                ExportConnectElements();
                ExportCornerElements(true);
                ExportCornerElements(false);
                // FormatExcel reads the final mRow, so it runs after all element rows and before
                // the footnotes move mRow further down.
                FormatExcel();
                ExportComments();
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureBackup;
            }
            catch (Exception ex)
            {
                // The exception object is created for its constructor's side effects and is not
                // thrown; Export then returns normally, in the culture it started with.
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureBackup;
                new Welvidor.Utils.ApplicationException(ex.Message);
                return;
            }
        }

        #endregion Public methods
    }
}

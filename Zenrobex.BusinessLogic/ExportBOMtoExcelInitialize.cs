using System;
using Microsoft.Office.Interop.Excel;

namespace Zenrobex.BusinessLogic
{
    public partial class ExportBOMtoExcel
    {
        /// <summary>
        /// Headings of the nine columns the Export* methods fill, written into row 1.
        /// </summary>
        private static readonly string[] mColumnHeadings = new string[]
        {
            "Element (size)",
            "Element length",
            "Count",
            "Total length",
            "Electricity",
            "Electric devices",
            "Elements",
            "Roof installation",
            "On floor"
        };

        /// <summary>
        /// Starts Excel with a new workbook, takes its first sheet and writes the table heading
        /// into row 1, the row every Export* method writes below.
        /// </summary>
        private void InitializeExcel()
        {
            mExcelApp = new Application();
            mExcelWorkbook = mExcelApp.Workbooks.Add(Type.Missing);
            mExcelWorksheet = (Worksheet)mExcelWorkbook.Worksheets[1];
            mExcelApp.Visible = true;

            for (uint col = 1; col <= mColMax; col++)
            {
                GetRange(mRow, col).Value2 = mColumnHeadings[col - 1];
            }
            mExcelWorksheet.Range[GetRange(mRow, 1), GetRange(mRow, mColMax)].Font.Bold = true;
        }
    }
}

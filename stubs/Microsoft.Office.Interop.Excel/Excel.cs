// Stand-in for Excel's interop assembly, Microsoft.Office.Interop.Excel. Excel is a host program
// reached over COM, and no machine here has it, so this holds only the members that build_logger
// calls and hands the real work, writing the .xlsx, to ClosedXML.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign
    {
        xlHAlignCenter = -4108
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public string DefaultFilePath { get; set; }

        public void Quit()
        {
            Workbooks.Close();
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> open = new List<Workbook>();

        public Workbook Add(object Template)
        {
            Workbook workbook = new Workbook();
            open.Add(workbook);
            return workbook;
        }

        public void Close()
        {
            foreach (Workbook workbook in open)
            {
                workbook.Close(null, null, null);
            }
            open.Clear();
        }
    }

    public class Workbook
    {
        private readonly XLWorkbook book = new XLWorkbook();

        public Workbook()
        {
            // A new workbook holds one default sheet.
            book.Worksheets.Add("Sheet1");
            Sheets = new Sheets(book);
        }

        public Sheets Sheets { get; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            book.SaveAs((string)Filename);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            book.Dispose();
        }
    }

    public class Sheets
    {
        private readonly XLWorkbook book;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        public Worksheet Add(object Before, object After, object Count, object Type)
        {
            // As in Excel, the new sheet is named by the next number and goes before the active
            // sheet, which is the first one: the default sheet, or the sheet added last.
            return new Worksheet(book.Worksheets.Add("Sheet" + (book.Worksheets.Count + 1), 1));
        }
    }

    public class Worksheet
    {
        internal Worksheet(IXLWorksheet sheet)
        {
            Cells = new Range(sheet);
        }

        public Range Cells { get; }
    }

    public class Range
    {
        private readonly IXLWorksheet sheet;

        internal Range(IXLWorksheet sheet)
        {
            this.sheet = sheet;
            Style = new Style(sheet);
        }

        public object this[object RowIndex, object ColumnIndex]
        {
            set { sheet.Cell((int)RowIndex, (int)ColumnIndex).Value = value; }
        }

        public Style Style { get; }
    }

    public class Style
    {
        private readonly IXLWorksheet sheet;

        internal Style(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public XlHAlign HorizontalAlignment
        {
            set
            {
                sheet.Style.Alignment.Horizontal = value == XlHAlign.xlHAlignCenter
                    ? XLAlignmentHorizontalValues.Center : XLAlignmentHorizontalValues.General;
            }
        }
    }
}

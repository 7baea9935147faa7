// Stand-in for the ComponentOne Excel library (C1.WPF.Excel), which no package registry here serves. It holds only the
// members that parts 002 and 003 call to export their tables: a book with one sheet, cells with values and styles,
// column widths, merged ranges, and Save, which writes a real .xlsx file through the ClosedXML package. Rows and columns
// count from zero (row 0, column 0 is cell A1), and column widths are in twentieths of a point, as the callers' values
// (1000 to 8000 for one column) show.
using System.Collections.Generic;
using System.Windows.Media;
using ClosedXML.Excel;

namespace C1.WPF.Excel
{
    public enum XLLineStyleEnum
    {
        Thin = 1,
        Medium = 2
    }

    public enum XLAlignHorzEnum
    {
        Left = 1,
        Center = 2
    }

    /// <summary>
    /// A workbook; a new one holds one empty sheet.
    /// </summary>
    public class C1XLBook
    {
        public C1XLBook()
        {
            Sheets = new XLSheetCollection();
        }

        public XLSheetCollection Sheets { get; }

        /// <summary>
        /// Writes the workbook to fileName as an .xlsx file, replacing a file of that name.
        /// </summary>
        public void Save(string fileName)
        {
            using (var workbook = new XLWorkbook())
            {
                foreach (XLSheet sheet in Sheets.All)
                {
                    sheet.WriteTo(workbook.Worksheets.Add(sheet.Name));
                }
                workbook.SaveAs(fileName);
            }
        }
    }

    public class XLSheetCollection
    {
        internal XLSheetCollection()
        {
            All.Add(new XLSheet("Sheet1"));
        }

        public XLSheet this[int index] => All[index];

        internal List<XLSheet> All { get; } = new List<XLSheet>();
    }

    public class XLSheet
    {
        private readonly Dictionary<(int Row, int Column), XLCell> cells = new Dictionary<(int, int), XLCell>();

        internal XLSheet(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The cell at row and column, made when first asked for.
        /// </summary>
        public XLCell this[int row, int column]
        {
            get
            {
                if (!cells.TryGetValue((row, column), out XLCell cell))
                {
                    cell = new XLCell();
                    cells.Add((row, column), cell);
                }
                return cell;
            }
        }

        public XLColumnCollection Columns { get; } = new XLColumnCollection();

        public XLCellRangeCollection MergedCells { get; } = new XLCellRangeCollection();

        internal string Name { get; }

        internal void WriteTo(IXLWorksheet worksheet)
        {
            foreach (KeyValuePair<(int Row, int Column), XLCell> entry in cells)
            {
                entry.Value.WriteTo(worksheet.Cell(entry.Key.Row + 1, entry.Key.Column + 1));
            }
            foreach (KeyValuePair<int, XLColumn> entry in Columns.All)
            {
                // Twentieths of a point to Excel's width unit, the width of one digit: about 7 pixels of 15 twentieths.
                worksheet.Column(entry.Key + 1).Width = entry.Value.Width / 105.0;
            }
            foreach (XLCellRange range in MergedCells.All)
            {
                worksheet.Range(range.RowFrom + 1, range.ColumnFrom + 1, range.RowTo + 1, range.ColumnTo + 1).Merge();
            }
        }
    }

    public class XLCell
    {
        public object Value { get; set; }

        public XLStyle Style { get; set; }

        internal void WriteTo(IXLCell cell)
        {
            if (Value != null)
            {
                cell.Value = XLCellValue.FromObject(Value);
            }
            Style?.WriteTo(cell.Style);
        }
    }

    public class XLColumnCollection
    {
        /// <summary>
        /// The column at index, made when first asked for.
        /// </summary>
        public XLColumn this[int index]
        {
            get
            {
                if (!All.TryGetValue(index, out XLColumn column))
                {
                    column = new XLColumn();
                    All.Add(index, column);
                }
                return column;
            }
        }

        internal Dictionary<int, XLColumn> All { get; } = new Dictionary<int, XLColumn>();
    }

    public class XLColumn
    {
        /// <summary>
        /// Width in twentieths of a point.
        /// </summary>
        public int Width { get; set; }
    }

    public class XLCellRangeCollection
    {
        public void Add(XLCellRange range)
        {
            All.Add(range);
        }

        internal List<XLCellRange> All { get; } = new List<XLCellRange>();
    }

    /// <summary>
    /// The cells from rowFrom to rowTo and from colFrom to colTo, ends included.
    /// </summary>
    public class XLCellRange
    {
        public XLCellRange(int rowFrom, int rowTo, int colFrom, int colTo)
        {
            RowFrom = rowFrom;
            RowTo = rowTo;
            ColumnFrom = colFrom;
            ColumnTo = colTo;
        }

        internal int RowFrom { get; }

        internal int RowTo { get; }

        internal int ColumnFrom { get; }

        internal int ColumnTo { get; }
    }

    public class XLFont
    {
        public XLFont(string fontName, float fontSize, bool bold, bool italic)
        {
            FontName = fontName;
            FontSize = fontSize;
            Bold = bold;
            Italic = italic;
        }

        internal string FontName { get; }

        internal float FontSize { get; }

        internal bool Bold { get; }

        internal bool Italic { get; }
    }

    /// <summary>
    /// How a cell looks: what is not set keeps Excel's default.
    /// </summary>
    public class XLStyle
    {
        // Kept as its four bytes, so that only BackColor itself needs WPF's Color type to be loaded.
        private byte[] backColorArgb;

        public XLStyle(C1XLBook book)
        {
        }

        public XLFont Font { get; set; }

        public XLLineStyleEnum BorderTop { get; set; }

        public XLLineStyleEnum BorderBottom { get; set; }

        public XLLineStyleEnum BorderLeft { get; set; }

        public XLLineStyleEnum BorderRight { get; set; }

        public XLAlignHorzEnum AlignHorz { get; set; }

        public Color BackColor
        {
            get => backColorArgb == null ? Colors.Transparent : Color.FromArgb(backColorArgb[0], backColorArgb[1], backColorArgb[2], backColorArgb[3]);
            set => backColorArgb = new[] { value.A, value.R, value.G, value.B };
        }

        internal void WriteTo(IXLStyle style)
        {
            if (Font != null)
            {
                style.Font.FontName = Font.FontName;
                style.Font.FontSize = Font.FontSize;
                style.Font.Bold = Font.Bold;
                style.Font.Italic = Font.Italic;
            }
            if (BorderTop != 0)
            {
                style.Border.TopBorder = Line(BorderTop);
            }
            if (BorderBottom != 0)
            {
                style.Border.BottomBorder = Line(BorderBottom);
            }
            if (BorderLeft != 0)
            {
                style.Border.LeftBorder = Line(BorderLeft);
            }
            if (BorderRight != 0)
            {
                style.Border.RightBorder = Line(BorderRight);
            }
            if (AlignHorz == XLAlignHorzEnum.Left)
            {
                style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            }
            else if (AlignHorz == XLAlignHorzEnum.Center)
            {
                style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }
            if (backColorArgb != null)
            {
                style.Fill.BackgroundColor = XLColor.FromArgb(backColorArgb[0], backColorArgb[1], backColorArgb[2], backColorArgb[3]);
            }
        }

        private static XLBorderStyleValues Line(XLLineStyleEnum line) =>
            line == XLLineStyleEnum.Medium ? XLBorderStyleValues.Medium : XLBorderStyleValues.Thin;
    }
}

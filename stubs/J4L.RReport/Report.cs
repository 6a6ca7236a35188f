// Stand-in for the J4L RReport report engine (J4L.RReport.dll, namespace J4L.RReport), written for
// this project from the callers in this repository; it is not the maker's code. It has only the
// members LPWAS calls and makes PDF files only: no window, preview, HTML pages or printing.
//
// Template (*.rep), the project's own plain XML:
//   <report>
//     <area name="ReportHeader" print="report">  print="report": printed once, by prepare()
//       <line><item name="ReportName" /></line>   print="page": printed by prepare() and again at
//     </area>                                      the top of every further page
//     <area name="Detail">                         no print: printed by each printArea(area)
//       <line><item name="TKey" width="2" /><item name="TCity" /></line>
//     </area>
//   </report>
// An area holds lines, a line holds named items. The items of a line share the page width as
// columns, in proportion to their width (default 1). A line whose items are all empty when it is
// printed is left out. Each printed area keeps its lines on one page.
//
// PDF: version 1.4, A4 landscape, Helvetica 8 pt, uncompressed; every non-empty item value is one
// PDF string, squeezed horizontally (Tz) when it is wider than its column.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace J4L.RReport
{
    /// <summary>
    /// A report: the template's areas and the pages printed so far.
    /// </summary>
    public class Report
    {
        private const double PageWidth = 842, PageHeight = 595, Margin = 36, FontSize = 8, Leading = 12;

        private List<RArea> areas = new List<RArea>();
        private List<Row> pageHeader = new List<Row>();
        private List<StringBuilder> pages = new List<StringBuilder>();
        private StringBuilder page;
        private double y;
        private bool prepared;

        public bool CausesValidation { get; set; }

        /// <summary>
        /// Loads the template's areas. False when the file can't be read or holds no area.
        /// </summary>
        public bool importReport(string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FitPath(file));
                areas.Clear();
                foreach (XmlElement a in doc.SelectNodes("/report/area"))
                {
                    RArea area = new RArea(a.GetAttribute("name"), a.GetAttribute("print"));
                    foreach (XmlElement l in a.SelectNodes("line"))
                    {
                        List<RItem> line = new List<RItem>();
                        foreach (XmlElement i in l.SelectNodes("item"))
                        {
                            string width = i.GetAttribute("width");
                            line.Add(new RItem(i.GetAttribute("name"), width == "" ? 1 : double.Parse(width, CultureInfo.InvariantCulture)));
                        }
                        area.Lines.Add(line);
                    }
                    areas.Add(area);
                }
                return areas.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Output switches of the engine; the stand-in always makes a PDF only.
        public void setDHTMLActive(bool active) { }
        public void setHTMLPages(bool pages) { }
        public void setPreview(bool preview) { }
        public void disablePrinting(bool disable) { }

        /// <summary>
        /// The template's area of that name, or null.
        /// </summary>
        public RArea getAreaByName(string name)
        {
            foreach (RArea area in areas)
            {
                if (area.Name == name)
                    return area;
            }
            return null;
        }

        /// <summary>
        /// Prints the report and page header areas with their current values; once.
        /// </summary>
        public void prepare()
        {
            if (prepared)
                return;
            prepared = true;
            foreach (RArea area in areas)
            {
                if (area.Print == "report" || area.Print == "page")
                {
                    List<Row> rows = area.Snapshot();
                    Emit(rows);
                    if (area.Print == "page")
                        pageHeader.AddRange(rows);
                }
            }
        }

        /// <summary>
        /// Prints one instance of the area with its current values.
        /// </summary>
        public void printArea(RArea area)
        {
            prepare();
            Emit(area.Snapshot());
        }

        public void endReport()
        {
            prepare();
        }

        /// <summary>
        /// Writes the printed pages as a PDF file.
        /// </summary>
        public void exportPDF(string file)
        {
            if (pages.Count == 0)
                NewPage();
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            StringBuilder kids = new StringBuilder();
            for (int k = 0; k < pages.Count; k++)
                kids.Append(4 + 2 * k).Append(" 0 R ");
            Obj(pdf, offsets, "<< /Type /Catalog /Pages 2 0 R >>");
            Obj(pdf, offsets, "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            Obj(pdf, offsets, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int k = 0; k < pages.Count; k++)
            {
                Obj(pdf, offsets, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 842 595] /Resources << /Font << /F1 3 0 R >> >> /Contents "
                    + (5 + 2 * k) + " 0 R >>");
                Obj(pdf, offsets, "<< /Length " + pages[k].Length + " >>\nstream\n" + pages[k] + "\nendstream");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(offsets.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(offsets.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            // Every character is below 256 (see Text), so one character is one byte.
            byte[] bytes = new byte[pdf.Length];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)pdf[i];
            File.WriteAllBytes(FitPath(file), bytes);
        }

        private static void Obj(StringBuilder pdf, List<int> offsets, string body)
        {
            offsets.Add(pdf.Length);
            pdf.Append(offsets.Count).Append(" 0 obj\n").Append(body).Append("\nendobj\n");
        }

        /// <summary>
        /// The code passes Windows paths ("folder\name"); on Mono the separator is '/'.
        /// </summary>
        private static string FitPath(string file)
        {
            return file.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Puts the rows of one area instance on the page, on a new page when they don't fit.
        /// </summary>
        private void Emit(List<Row> rows)
        {
            if (rows.Count == 0)
                return;
            if (page == null || y - rows.Count * Leading < Margin)
                NewPage();
            foreach (Row row in rows)
                Write(row);
        }

        private void NewPage()
        {
            page = new StringBuilder();
            pages.Add(page);
            y = PageHeight - Margin;
            foreach (Row row in pageHeader)
                Write(row);
        }

        /// <summary>
        /// Writes one line at the next baseline, its columns left to right over the background.
        /// </summary>
        private void Write(Row row)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            double full = PageWidth - 2 * Margin, total = 0, x = Margin;
            y -= Leading;
            if (!row.Background.IsEmpty)
            {
                page.AppendFormat(inv, "{0:0.###} {1:0.###} {2:0.###} rg {3} {4} {5} {6} re f 0 g\n", row.Background.R / 255.0,
                    row.Background.G / 255.0, row.Background.B / 255.0, Margin, y - 3, full, Leading);
            }
            foreach (double width in row.Widths)
                total += width;
            for (int i = 0; i < row.Values.Length; i++)
            {
                double w = full * row.Widths[i] / total;
                if (row.Values[i] != "")
                {
                    // Helvetica's glyphs are about 0.56 em wide on average.
                    double scale = Math.Min(100, 100 * (w - 4) / (row.Values[i].Length * FontSize * 0.56));
                    page.AppendFormat(inv, "BT /F1 {0} Tf {1:0.#} Tz {2:0.##} {3:0.##} Td ({4}) Tj ET\n", FontSize, scale, x, y, Text(row.Values[i]));
                }
                x += w;
            }
        }

        /// <summary>
        /// A PDF string body: backslash and brackets escaped, control characters as spaces, and
        /// characters beyond Latin-1 as '?'.
        /// </summary>
        private static string Text(string value)
        {
            StringBuilder s = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '\\' || c == '(' || c == ')')
                    s.Append('\\').Append(c);
                else
                    s.Append(c < ' ' ? ' ' : c > '\u00ff' ? '?' : c);
            }
            return s.ToString();
        }
    }

    /// <summary>
    /// The engine's window; the stand-in shows nothing.
    /// </summary>
    public class RReportWindow
    {
        public RReportWindow(Report report)
        {
        }
    }

    /// <summary>
    /// A named area of the template: lines of items and a background colour.
    /// </summary>
    public class RArea
    {
        internal string Name;
        internal string Print;
        internal List<List<RItem>> Lines = new List<List<RItem>>();
        private Color background = Color.Empty;

        internal RArea(string name, string print)
        {
            Name = name;
            Print = print;
        }

        /// <summary>
        /// The area's item of that name, or null.
        /// </summary>
        public RItem getItemByName(string name)
        {
            foreach (List<RItem> line in Lines)
            {
                foreach (RItem item in line)
                {
                    if (item.Name == name)
                        return item;
                }
            }
            return null;
        }

        public void setBackground(Color color)
        {
            background = color;
        }

        /// <summary>
        /// The area's lines with their current values, leaving out lines that are all empty.
        /// </summary>
        internal List<Row> Snapshot()
        {
            List<Row> rows = new List<Row>();
            foreach (List<RItem> line in Lines)
            {
                Row row = new Row { Background = background, Widths = new double[line.Count], Values = new string[line.Count] };
                bool empty = true;
                for (int i = 0; i < line.Count; i++)
                {
                    row.Widths[i] = line[i].Width;
                    row.Values[i] = line[i].Value;
                    empty = empty && line[i].Value == "";
                }
                if (!empty)
                    rows.Add(row);
            }
            return rows;
        }
    }

    /// <summary>
    /// One printed line: the columns' widths and values and the area's background.
    /// </summary>
    internal class Row
    {
        internal Color Background;
        internal double[] Widths;
        internal string[] Values;
    }

    /// <summary>
    /// A named field of an area; its value is set at run time.
    /// </summary>
    public class RItem
    {
        internal string Name;
        internal double Width;
        internal string Value = "";

        internal RItem(string name, double width)
        {
            Name = name;
            Width = width;
        }

        public void setruntimeValue(string value)
        {
            Value = value ?? "";
        }
    }
}

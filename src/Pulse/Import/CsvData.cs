/*
 * Parses a whole CSV stream in one pass into a header and rows, then checks every row against the
 * header's column count. ReadFrom is the only way to build a CsvData. It tracks the quoting state,
 * the current value and the values of the current row, and records for each CsvRow the file line
 * on which the row starts, so every ImportException can name a line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Pulse.Import
{
    /// <summary>
    /// A CSV file (RFC 4180: commas, double quotes, "" for a quote): its first line names the columns, each other
    /// line is a row with one value per column. Blank lines are skipped.
    /// </summary>
    public class CsvData
    {
        private CsvData(string[] columns, List<CsvRow> rows)
        {
            Columns = columns;
            Rows = rows;
        }

        public string[] Columns { get; private set; }
        public List<CsvRow> Rows { get; private set; }

        /// <summary>
        /// The index of the named column (case-insensitive), or -1.
        /// </summary>
        public int IndexOf(string column)
        {
            // Only the stored column names are trimmed, so a header " Name " matches "name", but
            // an argument with spaces matches nothing.
            return Array.FindIndex(Columns, x => string.Equals(x.Trim(), column, StringComparison.OrdinalIgnoreCase));
        }

        public static CsvData ReadFrom(Stream stream)
        {
            var text = new StreamReader(stream).ReadToEnd();
            var rows = new List<CsvRow>();
            var values = new List<string>();
            var value = new StringBuilder();
            // line counts physical lines, including newlines inside quoted values; rowLine keeps
            // the line where the current row began, and quoteLine where the open quote was, for
            // the error message.
            int line = 1, rowLine = 1, quoteLine = 0;
            var quoted = false;

            // Runs one step past the end, where c becomes a fake newline, so the last row is
            // flushed even when the file has no final line break.
            for (int i = 0; i <= text.Length; i++)
            {
                var c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    if (i == text.Length)
                        throw new ImportException(string.Format("The quoted value that starts on line {0} has no closing quote.", quoteLine));
                    // Inside quotes, two quotes in a row are one literal quote, so "b""c" reads as
                    // b"c.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                        value.Append(text[++i]);
                    else if (c == '"')
                        quoted = false;
                    else
                    {
                        if (c == '\n')
                            line++;
                        value.Append(c);
                    }
                }
                else if (c == '"')
                {
                    // A quote opens quoting anywhere in a value, so a"b"c reads as abc.
                    quoted = true;
                    quoteLine = line;
                }
                else if (c == ',' || c == '\n')
                {
                    values.Add(value.ToString());
                    value.Length = 0;
                    if (c == '\n')
                    {
                        // A line whose only value is blank or whitespace is skipped, but it still
                        // advances the line count.
                        if (values.Count > 1 || values[0].Trim().Length > 0)
                            rows.Add(new CsvRow(rowLine, values.ToArray()));
                        values.Clear();
                        rowLine = ++line;
                    }
                }
                else if (c != '\r')
                    value.Append(c);
            }

            if (rows.Count == 0)
                throw new ImportException("The file is empty: its first line must name the columns.");
            var columns = rows[0].Values;
            // The header row is checked too, and a data row with more or fewer values fails with
            // its own line number.
            var wrong = rows.FirstOrDefault(x => x.Values.Length != columns.Length);
            if (wrong != null)
                throw new ImportException(string.Format("Line {0} has {1} values, but the first line names {2} columns.", wrong.Line, wrong.Values.Length, columns.Length));
            return new CsvData(columns, rows.Skip(1).ToList());
        }
    }

    public class CsvRow
    {
        public CsvRow(int line, string[] values)
        {
            Line = line;
            Values = values;
        }

        /// <summary>
        /// The line of the file on which the row starts.
        /// </summary>
        public int Line { get; private set; }
        public string[] Values { get; private set; }
    }

    public class ImportException : Exception
    {
        public ImportException(string message)
            : base(message)
        {
        }
    }
}

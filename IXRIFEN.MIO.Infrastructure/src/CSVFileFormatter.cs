using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Represents a Line in a Csv File.
    /// </summary>
    public class CsvLine : List<string>
    {
        /// <summary>
        /// Sets or Gets the Line Text
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// Represents a Csv File Writer
    /// </summary>
    public class CsvWriter : StreamWriter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CsvWriter"/> class.
        /// </summary>
        /// <param name="stream">Stream</param>
        public CsvWriter(Stream stream)
            : base(stream)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvWriter"/> class.
        /// </summary>
        /// <param name="filename">File Name</param>
        public CsvWriter(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// Writes a CSV row to the current Csv File
        /// </summary>
        /// <param name="row">Csv Line</param>
        public void WriteRow(CsvLine row)
        {
            StringBuilder builder = new StringBuilder();
            bool firstColumn = true;

            foreach (string column in row)
            {
                // Add the appropriate deliminater
                if (!firstColumn)
                {
                    builder.Append(',');
                }

                // Quote values that contain quotes or commas
                if (column.IndexOfAny(new[] { '"', ',' }) != -1)
                {
                    // Embedded quotes are doubled, e.g. a"b becomes "a""b".
                    builder.AppendFormat("\"{0}\"", column.Replace("\"", "\"\""));
                }
                else
                {
                    // Line breaks inside a value are not quoted, so such a value splits the row.
                    builder.Append(column);
                }

                firstColumn = false;
            }

            // The formatted text is stored on the row so the caller can read back what was
            // written.
            row.Text = builder.ToString();
            this.WriteLine(row.Text);
        }
    }
}

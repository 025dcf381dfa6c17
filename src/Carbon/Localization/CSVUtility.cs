using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Carbon.Localization
{
    /// <summary>
    /// Reads comma separated text, with cells in double quotes holding commas, quotes and line breaks.
    /// </summary>
    public static class CSVUtility
    {
        /// <summary>
        /// Stands for a doubled quote inside a quoted cell; holds no Regex metacharacters, so it
        /// matches itself as a pattern.
        /// </summary>
        public const string kDoubleQuotesEscapeCode = "\u0001DQ\u0001";

        /// <summary>
        /// Every cell of every row, in order, in one flat array; the last line break starts no new row.
        /// </summary>
        public static string[] ReadAllColumns(TextReader reader)
        {
            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            bool pending = false;
            int read;
            while ((read = reader.Read()) != -1)
            {
                char c = (char) read;
                pending = true;
                if (quoted)
                {
                    if (c != '"')
                        cell.Append(c);
                    else if (reader.Peek() == '"')
                    {
                        reader.Read();
                        cell.Append(kDoubleQuotesEscapeCode);
                    }
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',' || c == '\n')
                {
                    cells.Add(cell.ToString());
                    cell.Length = 0;
                    pending = c == ',';
                }
                else if (c != '\r' || reader.Peek() != '\n')
                    cell.Append(c);
            }
            if (pending)
                cells.Add(cell.ToString());
            return cells.ToArray();
        }
    }
}

/*
 * Reads a SQL script and splits it into batches at lines whose trimmed text is "go" in any letter
 * case, returning the batches in file order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dorlevex.Utils
{
    public class DbUpdateHelper
    {
        public static List<string> LoadQueries(string fName)
        {
            var result = new List<string>();
            var sb = new StringBuilder();
            using (var fs = new FileStream(fName, FileMode.Open, FileAccess.Read))
            {
                var sr = new StreamReader(fs);
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    if (line == null)
                        continue;
                    line = line.Trim();
                    if (string.IsNullOrEmpty(line))
                        continue;
                    // Lines are trimmed and blank ones are dropped, so batch text keeps no
                    // indentation or empty lines. A separator with nothing before it adds no
                    // batch.
                    if (string.Compare("go", line, true) == 0)
                    {
                        if (sb.Length > 0)
                            result.Add(sb.ToString());
                        sb.Clear();
                    }
                    else
                    {
                        sb.AppendLine(line);
                    }
                }
            }
            // A last batch with no closing separator is still returned.
            if (sb.Length > 0)
                result.Add(sb.ToString());
            return result;
        }
    }
}

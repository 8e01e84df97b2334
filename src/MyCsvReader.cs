using System;
using System.Collections.Generic;
using System.Globalization;

namespace PriroMex
{
    /// <summary>
    /// Reads the CSV tables in Resources: rows of fields, then objects filled by the header's
    /// column names.
    /// </summary>
    public static class MyCsvReader
    {
        /// <summary>
        /// Splits the text into rows of fields, header first. Lines may end in \n or \r\n and
        /// blank lines are skipped.
        /// </summary>
        public static List<string[]> ParseCSV(string text, char separator)
        {
            List<string[]> rows = new List<string[]>();
            foreach (string line in text.Split('\n'))
            {
                if (line.Trim().Length > 0)
                {
                    rows.Add(line.TrimEnd('\r').Split(separator));
                }
            }
            return rows;
        }

        /// <summary>
        /// Gives one T a data row (every row after the header), each column filling T's public
        /// field of the header's name. Numbers are read in the invariant culture ("0.25").
        /// </summary>
        public static T[] Deserialize<T>(List<string[]> rows) where T : new()
        {
            string[] header = rows[0];
            T[] result = new T[rows.Count - 1];
            for (int row = 1; row < rows.Count; row++)
            {
                object item = new T();
                for (int column = 0; column < header.Length; column++)
                {
                    var field = typeof(T).GetField(header[column].Trim());
                    field.SetValue(item, Convert.ChangeType(rows[row][column].Trim(), field.FieldType, CultureInfo.InvariantCulture));
                }
                result[row - 1] = (T)item;
            }
            return result;
        }
    }
}

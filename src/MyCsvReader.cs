using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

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
        /// blank lines are skipped. A field in double quotes may hold the separator, line breaks
        /// and doubled quotes (""). Gives null for null text.
        /// </summary>
        public static List<string[]> ParseCSV(string text, char separator)
        {
            if (text == null)
            {
                return null;
            }

            List<string[]> rows = new List<string[]>();
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            // A byte order mark left at the start would end up in the first header name.
            int start = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;

            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == separator)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    EndRow(rows, fields, field);
                }
                else
                {
                    field.Append(c);
                }
            }

            EndRow(rows, fields, field);
            return rows;
        }

        private static void EndRow(List<string[]> rows, List<string> fields, StringBuilder field)
        {
            fields.Add(field.ToString());
            field.Clear();
            // A line with a single blank field is an empty line, such as the \n of a \r\n.
            if (fields.Count > 1 || fields[0].Trim().Length > 0)
            {
                rows.Add(fields.ToArray());
            }

            fields.Clear();
        }

        /// <summary>
        /// Gives one T a data row (every row after the header). Each column fills T's public field
        /// of the header's name; columns without a field are ignored, and a missing or empty cell
        /// keeps the field's default. Numbers are read in the invariant culture ("0.25").
        /// </summary>
        public static T[] Deserialize<T>(List<string[]> rows) where T : new()
        {
            if (rows == null || rows.Count == 0)
            {
                return new T[0];
            }

            string[] header = rows[0];
            FieldInfo[] fields = new FieldInfo[header.Length];
            for (int column = 0; column < header.Length; column++)
            {
                fields[column] = typeof(T).GetField(header[column].Trim(), BindingFlags.Public | BindingFlags.Instance);
            }

            T[] result = new T[rows.Count - 1];
            for (int row = 1; row < rows.Count; row++)
            {
                // Boxed once so that a struct T keeps the values set through reflection.
                object item = new T();
                string[] cells = rows[row];
                for (int column = 0; column < cells.Length && column < fields.Length; column++)
                {
                    if (fields[column] != null)
                    {
                        SetField(item, fields[column], cells[column], row);
                    }
                }

                result[row - 1] = (T)item;
            }

            return result;
        }

        private static void SetField(object target, FieldInfo field, string value, int row)
        {
            if (field.FieldType == typeof(string))
            {
                field.SetValue(target, value);
                return;
            }

            string trimmed = value.Trim();
            if (trimmed.Length == 0)
            {
                return;
            }

            try
            {
                field.SetValue(target, Convert.ChangeType(trimmed, field.FieldType, CultureInfo.InvariantCulture));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                Debug.LogWarning("MyCsvReader: row " + row + ", " + field.Name + ": cannot read \"" + value + "\" as " + field.FieldType.Name);
            }
        }
    }
}

/*
 * Table data: column definitions, content, and scroll and resize options, plus helpers for choice
 * columns. NTableChoiceColumn holds default value and description lists for a column and a list of
 * per-row NTableColumnChoices overrides. GetValues and GetDescriptions index those overrides by
 * row on first use and fall back to the defaults for rows without one. NTableColumn keeps its data
 * type as text and parses it on demand.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData {

    public class NTable : NWidget {
        public List<NTableColumn> Columns { get; protected set; }
        public NTableContent Content { get; set; }
        public bool VerticalScroll { get; set; }
        public bool HorizontalScroll { get; set; }
        public bool ProhibitResizer { get; set; }
        public int Height { get; set; }
        public bool PopUpWindow { get; set; }
        public int ColumnSorting { get; set; }

        public NTable() {
            Columns = new List<NTableColumn>();
        }
    }

    public class NTableChoiceColumn {
        /// <summary>
        /// Row-to-override lookup built from Choices. It stays null until the first lookup that
        /// finds Choices non-empty.
        /// </summary>
        Dictionary<int, NTableColumnChoices> nonDefaultValues;

        public int Column { get; set; }
        public List<string> Values { get; protected set; }
        public List<string> Descriptions { get; protected set; }
        public List<NTableColumnChoices> Choices { get; protected set; }

        public NTableChoiceColumn() {
            Values = new List<string>();
            Descriptions = new List<string>();
            Choices = new List<NTableColumnChoices>();
        }

        /// <summary>
        /// With a choice for row 2, GetValues(2) returns that choice's Values and GetValues(0)
        /// returns the column defaults. The stored lists themselves are returned, not copies.
        /// </summary>
        public List<string> GetValues(int row) {
            if (nonDefaultValues == null && Choices.Count > 0) {
                InitNonDefaults();
            }

            if (nonDefaultValues != null && nonDefaultValues.ContainsKey(row)) {
                return nonDefaultValues[row].Values;
            } else {
                return Values;
            }
        }

        public List<string> GetDescriptions(int row) {
            if (nonDefaultValues == null && Choices.Count > 0) {
                InitNonDefaults();
            }

            if (nonDefaultValues != null && nonDefaultValues.ContainsKey(row)) {
                return nonDefaultValues[row].Descriptions;
            } else {
                return Descriptions;
            }
        }

        /// <summary>
        /// Row numbers must be unique: a second choice for the same row makes Dictionary.Add throw.
        /// Choices added after the first build are not indexed.
        /// </summary>
        private void InitNonDefaults() {
            nonDefaultValues = new Dictionary<int, NTableColumnChoices>();
            foreach (NTableColumnChoices c in Choices) {
                nonDefaultValues.Add(c.Row, c);
            }
        }
    }

    public class NTableColumn {
        public enum Type { TEXT, BOOLEAN, CHOICE, IMAGE };

        public string Header { get; set; }
        public string DataTypeStr { get; set; }
        public int Width { get; set; }
        public bool AutoSize { get; set; }
        public bool Grow { get; set; }
        public bool Resizable { get; set; }
        public string CheckedIcon { get; set; }
        public string UncheckedIcon { get; set; }
        public int TextAlignment { get; set; }

        /// <summary>
        /// Parses DataTypeStr ignoring case, so "choice" gives CHOICE. Null or unknown text throws.
        /// </summary>
        public Type DataType() {
            return (Type) Enum.Parse(typeof(Type), DataTypeStr, true);
        }
        public NTableColumn() {
            TextAlignment = 1;
        }
    }

    public class NTableColumnChoices {
        public int Row { get; set; }
        public int Column { get; set; }
        public List<string> Values { get; protected set; }
        public List<string> Descriptions { get; protected set; }

        public NTableColumnChoices() {
            Values = new List<string>();
            Descriptions = new List<string>();
        }
    }
}

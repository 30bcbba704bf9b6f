/*
 * List box data with value and description lists, selected indices, size limits and a selection
 * mode stored as text. Width, height and minimum height start at -1, and vertical scrolling starts
 * on.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NListBox : NWidget {
        public enum ListSelectionMode { Single, Extended };
        public int[] Selected { get; set; }
        public List<string> Values { get; protected set; }
        public List<string> Descriptions { get; protected set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int MinHeight { get; set; }
        public string SelectionMode { get; set; }
        public bool HorizontallyScrollable { get; set; }
        public bool VerticallyScrollable { get; set; }

        public NListBox() {
            Values = new List<string>();
            Descriptions = new List<string>();
            Width = -1;
            Height = -1;
            MinHeight = -1;
            VerticallyScrollable = true;
        }

        /// <summary>
        /// Upper-cases the mode and compares it with SINGLE or MULTIPLE, so "multiple" gives
        /// Extended. SelectionMode must be set before this is called, and any other text throws.
        /// </summary>
        public ListSelectionMode getSelectionMode() {
            if ("SINGLE" == SelectionMode.ToUpper())
                return ListSelectionMode.Single;
            if ("MULTIPLE" == SelectionMode.ToUpper())
                return ListSelectionMode.Extended;
            throw new Exception("Unkown selection mode");
        }
    }
}

/*
 * Combo box data with value and description lists, the selected value and an editable flag. The
 * lists start empty and width starts at -1.
 */
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NComboBox : NWidget {
        public string Selected { get; set; }
        public List<string> Values { get; protected set; }
        public List<string> Descriptions { get; protected set; }
        public bool IsEditable { get; set; }
        public int Width { get; set; }

        public NComboBox() {
            Values = new List<string>();
            Descriptions = new List<string>();
            Width = -1;
        }
    }
}

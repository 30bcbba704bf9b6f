/*
 * Push button data with text, an icon, type text and expression tree options. Type starts as
 * NORMAL, width at -1 and the cancel flag off. Type is kept as free text and is not parsed here.
 */
using System;

namespace Rennetor.NData {
    public class NPushButton : NWidget {
        public string Text { get; set; }
        public string Icon { get; set; }
        public string Type { get; set; }
        public bool BigButton { get; set; }
        public bool ShowExpressionTree { get; set; }
        public bool ShowExpressionTreeFilter { get; set; }
        public bool FilterMatchAnySubstring { get; set; }
        public bool AttachedLabelText { get; set; }
        public int Width { get; set; }
        public bool IsCancelCsProgressButton { get; set; }

        public NPushButton() {
            Type = "NORMAL";
            Width = -1;
            IsCancelCsProgressButton = false;
        }
    }
}

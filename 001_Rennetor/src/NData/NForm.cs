/*
 * Form data made of an ordered list of sections, an optional toolbar, a title, scroll flags and a
 * size. Width and height start at -1. The section list is created empty, and only its contents can
 * change from outside.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NForm : NWidget {
        public List<NSection> Sections { get; protected set; }
        public bool HorizontallyScrollable { get; set; }
        public bool VerticallyScrollable { get; set; }
        public NMenu ToolBar { get; set; }
        public String Title { get; set; }
        public bool HideAllEmptyExpanders { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public NForm() {
            Sections = new List<NSection>();
            Width = -1;
            Height = -1;
        }
    }
}

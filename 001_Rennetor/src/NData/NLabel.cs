/*
 * Label data with text, an optional icon, a font style and a size. Width and height start at -1
 * and the style starts at NORMAL_FONT. Each is-method tests the style for equality with one font
 * constant.
 */
namespace Rennetor.NData {
    public class NLabel : NWidget {
        public string Text { get; set; }
        public int FontStyle { get; set; }
        public int FontSize { get; set; }
        public string Icon { get; set; }
        public bool StretchIcon { get; set; }
        public bool NoPaddingAroundIcon { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public NLabel() {
            Width = -1;
            Height = -1;
            FontStyle = NORMAL_FONT;
        }

        public bool isBold() {
            return FontStyle == BOLD_FONT;
        }

        public bool isItalic() {
            return FontStyle == ITALIC_FONT;
        }

        public bool isMonoSpace() {
            return FontStyle == MONOSPACE_FONT;
        }
    }
}

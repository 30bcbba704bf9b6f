/*
 * Multi-line text data with size, wrapping, editing, font style and scroll options. Scrolling and
 * the resizer start off, MaxCharacters starts at -1 and TextAlignment at 1. Width, height and font
 * style keep the int default of 0, unlike widgets that start sizes at -1. Each is-method tests
 * equality with one font constant.
 */
namespace Rennetor.NData {
    public class NTextArea : NWidget {
        public string Text { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool LineWrap { get; set; }
        public bool Editable { get; set; }
        public bool ShowResizer { get; set; }
        public int FontStyle { get; set; }
        public bool HorizontalScroll { get; set; }
        public bool VerticalScroll { get; set; }
        public int MaxCharacters { get; set; }
        public int TextAlignment { get; set; }

        public NTextArea() {
            HorizontalScroll = false;
            VerticalScroll = false;
            ShowResizer = false;
            MaxCharacters = -1;
            TextAlignment = 1;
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

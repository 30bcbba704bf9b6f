/*
 * Wraps the server's font description and converts it to WPF font values: the style flags are
 * tested bit by bit and mapped to a weight, a style and an underline decoration. Equals and
 * GetHashCode compare name, size and flags, so equal fonts work as dictionary keys.
 */
using System.Windows;
using System.Windows.Media;
using Rennetor.NData;

namespace IxteTia.TextRenderer{
    /// <summary>
    /// A font as the server describes it: family name, size in points and style bits
    /// (NORMAL, BOLD, ITALIC, UNDERLINE).
    /// </summary>
    public class CsFont {
        /// <summary>
        /// Flags combine by OR: BOLD | UNDERLINE is 5, and then IsBold and IsUnderline both return
        /// true.
        /// </summary>
        public const int NORMAL = 0;
        public const int BOLD = 1;
        public const int ITALIC = 2;
        public const int UNDERLINE = 4;

        public string Name { get; set; }

        public int Size { get; set; }

        public int Style { get; set; }

        public CsFont(string name, int size, int style){
            Name = name;
            Size = size;
            Style = style;
        }

        public CsFont(NFont font) : this(font.Name, font.Size, font.Style){
        }

        public bool IsBold(){
            return (Style & BOLD) != 0;
        }

        public bool IsItalic(){
            return (Style & ITALIC) != 0;
        }

        public bool IsUnderline(){
            return (Style & UNDERLINE) != 0;
        }

        public FontFamily GetFontFamily(){
            return new FontFamily(Name);
        }

        public FontWeight getFontWeight(){
            return IsBold() ? FontWeights.Bold : FontWeights.Normal;
        }

        public FontStyle getFontStyle(){
            return IsItalic() ? FontStyles.Italic : FontStyles.Normal;
        }

        /** the underline of an underlined font, else null */
        public TextDecorationCollection getTextDecorations(){
            return IsUnderline() ? TextDecorations.Underline : null;
        }

        public override bool Equals(object obj){
            CsFont other = obj as CsFont;
            return other != null && Name == other.Name && Size == other.Size && Style == other.Style;
        }

        public override int GetHashCode(){
            // Shifting Style keeps it from cancelling Size: Size 1 and Style 1 would XOR to 0
            // unshifted, but here they give 1 ^ 65536 = 65537.
            return (Name == null ? 0 : Name.GetHashCode()) ^ Size ^ (Style << 16);
        }
    }
}

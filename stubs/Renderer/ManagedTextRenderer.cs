// Stand-in for the native text renderer (cstextrenderer.ManagedTextRenderer, equation and text images):
// keeps the font families, the default font, the text and its padding in memory, measures a text as
// one line of cells of the font size, and renders nothing into the caller's buffer.
using System;
using System.Collections.Generic;

namespace cstextrenderer
{
    public enum MTR_Encoding
    {
        MTR_ENCODING_TEXT,
        MTR_ENCODING_UTF8,
        MTR_ENCODING_LATEX
    }

    public enum MTR_ImageFormat
    {
        MTR_IMAGE_FORMAT_RGB,
        MTR_IMAGE_FORMAT_8BPP_BLACK_ALPHA
    }

    public class ManagedTextRenderer
    {
        private static readonly List<string> fontFamilies = new List<string>();
        private static bool showBoundingBoxes;
        private static string defaultFontName = "default";
        private static int defaultFontStyle;
        private static int defaultFontSize = 9;
        private static int defaultResolution = 96;

        private readonly int resolution;
        private readonly string fontName;
        private readonly int fontStyle;
        private readonly int fontSize;
        private readonly bool wysiwyg;
        private string text = "";
        private int paddingX;
        private int paddingY;
        private string parseError;
        private string parseErrorMessage;
        private int parseErrorPosition = -1;
        private int parseErrorType;

        public static bool init(string distrDir, int fontResolution, int fontSize, bool useSystemFonts, string debugDir)
        {
            defaultResolution = fontResolution;
            defaultFontSize = fontSize;
            fontFamilies.Clear();
            fontFamilies.Add("default");
            return true;
        }

        public static void setShowBoundingBoxes(bool flag)
        {
            showBoundingBoxes = flag;
        }

        public static int getNumberOfFontFamilies()
        {
            return fontFamilies.Count;
        }

        public static string getFontFamilyName(int index)
        {
            return fontFamilies[index];
        }

        public static void setDefaultFont(int resolution, string name, int style, int size)
        {
            defaultResolution = resolution;
            defaultFontName = name;
            defaultFontStyle = style;
            defaultFontSize = size;
        }

        public ManagedTextRenderer(bool antiAlias, bool wysiwyg)
            : this(defaultResolution, defaultFontName, defaultFontStyle, defaultFontSize, antiAlias, wysiwyg)
        {
        }

        public ManagedTextRenderer(int resolution, string fontName, int fontStyle, int fontSize, bool antiAlias, bool wysiwyg)
        {
            this.resolution = resolution;
            this.fontName = fontName;
            this.fontStyle = fontStyle;
            this.fontSize = fontSize;
            this.wysiwyg = wysiwyg;
        }

        /// <summary>Takes the text; a LaTeX text with unbalanced braces is refused with a parse error.</summary>
        public bool setText(MTR_Encoding encoding, string text)
        {
            this.text = text ?? "";
            parseError = null;
            parseErrorMessage = null;
            parseErrorPosition = -1;
            parseErrorType = 0;
            if (encoding == MTR_Encoding.MTR_ENCODING_LATEX)
            {
                int depth = 0;
                for (int i = 0; i < this.text.Length; i++)
                {
                    if (this.text[i] == '{') depth++;
                    if (this.text[i] == '}' && --depth < 0)
                    {
                        return Refuse(i, "Unmatched }");
                    }
                }
                if (depth > 0)
                {
                    return Refuse(this.text.Length, "Missing }");
                }
            }
            return true;
        }

        private bool Refuse(int position, string message)
        {
            parseError = message;
            parseErrorMessage = message;
            parseErrorPosition = position;
            parseErrorType = 1;
            return false;
        }

        public string getParseError() { return parseError; }
        public int getParseErrorPosition() { return parseErrorPosition; }
        public string getParseErrorMessage() { return parseErrorMessage; }
        public int getParseErrorType() { return parseErrorType; }
        public string getParseString() { return text; }

        public void setPaddingPixelsX(int padding) { paddingX = padding; }
        public void setPaddingPixelsY(int padding) { paddingY = padding; }

        private int CellPixels
        {
            get { return Math.Max(1, fontSize * resolution / 72); }
        }

        public int getWidth()
        {
            return text.Length * CellPixels * 3 / 5 + 2 * paddingX;
        }

        public int getHeight()
        {
            return CellPixels + 2 * paddingY;
        }

        public int getFirstBaseline()
        {
            return paddingY + CellPixels * 4 / 5;
        }

        public int getResolution()
        {
            return resolution;
        }

        public void render(MTR_ImageFormat format, IntPtr buffer, int width, int height)
        {
        }
    }
}

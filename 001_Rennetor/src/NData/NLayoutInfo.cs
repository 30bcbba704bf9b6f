/*
 * Grid placement data for one widget: cell position, spans, and fill, grow and alignment codes
 * kept as one-letter strings. The public methods turn those codes into enumerations through
 * private switch helpers, which match case-sensitively and throw on any other text. Defaults are
 * fill and grow "H", left and top alignment, and spans of 1.
 */
using System;

namespace Rennetor.NData {

    public class NLayoutInfo  {
        public enum SizePolicy { NONE, HORIZONTAL, VERTICAL, BOTH }
        public enum VerticalAlignment {  Top, Center, Bottom  }
        public enum HorizontalAlignment {  Left, Center, Right  }

        /// <summary>
        /// These defaults use the same one-letter codes that the helpers below accept.
        /// </summary>
        private const string FILL_DEFAULT = "H";
        private const string GROW_DEFAULT = "H";
        private const string HORIZONTAL_DEFAULT = "L";
        private const string VERTICAL_DEFAULT = "T";
        private const int ROW_SPAN_DEFAULT = 1;
        private const int COLUMN_SPAN_DEFAULT = 1;

        public int Row { get; set; }
        public int Column { get; set; }
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
        public string Fill { get; set; }
        public string Grow { get; set; }
        public string HAlign { get; set; }
        public string VAlign { get; set; }

        public NLayoutInfo() {
            Fill = FILL_DEFAULT;
            Grow = GROW_DEFAULT;
            HAlign = HORIZONTAL_DEFAULT;
            VAlign = VERTICAL_DEFAULT;
            RowSpan = ROW_SPAN_DEFAULT;
            ColumnSpan = COLUMN_SPAN_DEFAULT;
        }

        public SizePolicy FillPolicy() {
            return getPolicy(Fill);
        }

        public SizePolicy GrowPolicy()
        {
            return getPolicy(Grow);
        }

        public HorizontalAlignment getHorizontalAlignment() {
            return getHAlignment(HAlign);
        }

        public VerticalAlignment getVerticalAlignment() {
            return getVAlignment(VAlign);
        }

        /// <summary>
        /// Maps H, V, B and N to HORIZONTAL, VERTICAL, BOTH and NONE; for example Fill "B" gives
        /// BOTH. Lowercase letters, null or any other text fall through to the exception.
        /// </summary>
        private SizePolicy getPolicy(string input) {
        	switch (input) {
				case "H": return NLayoutInfo.SizePolicy.HORIZONTAL;
				case "V": return NLayoutInfo.SizePolicy.VERTICAL;
				case "B": return NLayoutInfo.SizePolicy.BOTH;
				case "N": return NLayoutInfo.SizePolicy.NONE;
			}
			throw new Exception("Unkown size policy");
        }

        private HorizontalAlignment getHAlignment(string input)
        {
        	// Only L, C and R are accepted. The letter C means Center here and in the vertical
        	// helper alike.
        	switch (input) {
				case "L": return HorizontalAlignment.Left;
				case "C": return HorizontalAlignment.Center;
				case "R": return HorizontalAlignment.Right;
			}
			throw new Exception("Unkown alignment");
        }

        private VerticalAlignment getVAlignment(string input)
        {
        	// B means Bottom here but BOTH in getPolicy, so the letter alone does not decide the
        	// meaning.
        	switch (input) {
				case "T": return VerticalAlignment.Top;
				case "C": return VerticalAlignment.Center;
				case "B": return VerticalAlignment.Bottom;
			}
			throw new Exception("Unkown alignment");
        }
    }
}

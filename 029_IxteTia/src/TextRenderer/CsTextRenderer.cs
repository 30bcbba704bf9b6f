/*
 * Wraps a native text renderer that turns marked-up text into pixels. Init must succeed once per
 * process before anything else: it reads the screen DPI, decides whether system fonts are used,
 * and loads the native renderer. The static methods change process-wide renderer settings, while
 * each instance owns one ManagedTextRenderer and passes text, padding, render and size calls
 * straight through to it. After SetText, parse failures can be read back as an ErrorInfo snapshot.
 */
using System;
using Rennetor.Util;
using cstextrenderer;

namespace IxteTia.TextRenderer{
    public class CsTextRenderer {
        /// <summary>
        /// Read-only copy of the renderer's parse error state, filled by GetErrorInfo; the internal
        /// setters keep code outside this assembly from changing it.
        /// </summary>
        public class ErrorInfo{
            public String ParseError { get; internal set; }
            public String ParseErrorMessage { get; internal set; }
            public String ParseString { get; internal set; }
            public int ParseErrorPosition { get; internal set; }
            public int ErrorType { get; internal set; }
        }

        /** true when TextRenderer has been loaded */
        private static bool initiated = false;

        /** font resolution in dots per inch, set from the system DPI in Init */
        public static int defaultFontResolution;

        /** font size in points (pt) */
        public static readonly int defaultFontSize = 9;

        /// <summary>
        /// Created in both constructors, so every method below can use it without a null check.
        /// </summary>
        private ManagedTextRenderer managedTextRender;

        /// <summary>
        /// Does nothing after a successful call. The DPI comes from the WPF device transform of a
        /// temporary window, and the system-font choice comes from a system property or a stored
        /// preference.
        /// </summary>
        public static void Init(String distrDir){
            // Only a success sets initiated, so after a failed native init a later call tries
            // again.
            if(initiated) return;
            // HACK : Find system DPI to calculate the font metrics, Matrix is used instead of Graphics
            // graphics.dpix is returning both horizontal & vertical dpi. It is being done to avoid
            // GDI calls, because that is harder to detect if they are causing any issue with the app.
            System.Windows.Media.Matrix m;
            // The HwndSource only supplies a composition target for reading the device transform,
            // and the using block disposes it straight away.
            using (var src = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters()))
            {
                m = src.CompositionTarget.TransformToDevice;
            }
            // M11 is the horizontal scale from device-independent units to pixels, rounded to the
            // nearest whole number; for example, a scale of 1.25 gives 96 × 1.25 + 0.5 = 120.5,
            // which becomes 120 dpi.
            int dpi = (int)(96d * m.M11 + 0.5);
            defaultFontResolution = dpi;
            LightweightPreferences prefs = new LightweightPreferences();
            bool useSystemfonts = true;
            // An explicit "off" or "on" in the cs.systemfonts property wins. Any other value, or
            // no value, falls back to the graphics.font.usesystem preference, where only "on"
            // enables system fonts. If neither is set, system fonts stay on.
            String userPref = SystemUtil.GetProperty("cs.systemfonts");
            String usePref_mphint;
            if("off".Equals(userPref)){
                useSystemfonts = false;
            }
            else if("on".Equals(userPref)){
                useSystemfonts = true;
            }
            else if(prefs.NameToValue.TryGetValue("graphics.font.usesystem", out usePref_mphint)){
                useSystemfonts = usePref_mphint == "on";
            }
            String debugDir = null;
            // The native init result decides the flag, so the constructors and the static setters
            // below throw CsException until it has returned true.
            if(ManagedTextRenderer.init(distrDir, defaultFontResolution, defaultFontSize, useSystemfonts, debugDir)){
                initiated = true;
            }else{
                initiated = false;
            }
        }

        public static bool IsInitiated(){
            return initiated;
        }

        /**Usefull for debugging.
         * @param	flag true if data appended in buffer should include bouding boxes
         */

		public static void SetShowBoundingBoxes(bool flag){
            if (!initiated) throw new CsException("Internal_error_text_renderer");
            ManagedTextRenderer.setShowBoundingBoxes(flag);
        }
        
        /// <summary>
        /// Names are read by index from 0 to the family count minus one, so the array keeps the
        /// native renderer's order.
        /// </summary>
        public static String[] GetAllFontFamilyNames(){
            if (!initiated) throw new CsException("Internal_error_text_renderer");
            int n = ManagedTextRenderer.getNumberOfFontFamilies();
            String[] nameArray = new String[n];
            for (int i=0; i<n; ++i) {
                nameArray[i] = ManagedTextRenderer.getFontFamilyName(i);
            }
            return nameArray;
        }
        
        /**Sets the default font.
         *
         * @param font the font
         */
        
		public static void SetDefaultFont(CsFont font){
            if (!initiated) throw new CsException("Internal_error_text_renderer");
            // Bold and italic are ORed onto NORMAL as independent flags, so a bold italic font
            // passes both bits; the constructor below builds its style the same way.
            int style =  CsFont.NORMAL;
            if(font.IsBold()){
                style |= CsFont.BOLD;
            }
            if(font.IsItalic()){
                style |= CsFont.ITALIC;
            }
            ManagedTextRenderer.setDefaultFont(defaultFontResolution, 
                    font.Name, style , font.Size);             
        }



        /// <summary>
        /// The instance methods don't check initiated themselves and rely on this check, because no
        /// instance can exist before a successful Init.
        /// </summary>
        public CsTextRenderer(bool wysiwyg){
            if (!initiated) throw new CsException("Internal_error_text_renderer");
            managedTextRender = new ManagedTextRenderer(true, wysiwyg);
            SetPadding(2, 2);
        }

        public CsTextRenderer(CsFont font, bool wysiwyg){
            if (!initiated) throw new CsException("Internal_error_text_renderer");
            // A null font gives the same renderer as the first constructor. Both paths set 2 px of
            // padding on each axis.
            if(font != null){
                int style =  CsFont.NORMAL;
                if(font.IsBold()){
                    style |= CsFont.BOLD;
                }
                if(font.IsItalic()){
                    style |= CsFont.ITALIC;
                }
                managedTextRender = new ManagedTextRenderer(defaultFontResolution, 
                        font.Name, style, font.Size, true, wysiwyg); 
                SetPadding(2,2);
            }else{
                managedTextRender = new ManagedTextRenderer(true, wysiwyg);
                SetPadding(2, 2);
            }
        }

        /**
         * @see ManagedTextRenderer#setText
         */
		public bool SetText(MTR_Encoding encoding, String text){
            return managedTextRender.setText(encoding, text);
        }

        /// <summary>
        /// Each getter is read at call time, so the result reflects the most recent SetText on this
        /// instance.
        /// </summary>
        public CsTextRenderer.ErrorInfo GetErrorInfo(){
            CsTextRenderer.ErrorInfo error = new CsTextRenderer.ErrorInfo();
            error.ParseError = managedTextRender.getParseError();
            error.ParseErrorPosition = managedTextRender.getParseErrorPosition();
            error.ParseErrorMessage = managedTextRender.getParseErrorMessage();
            error.ErrorType = managedTextRender.getParseErrorType();
            error.ParseString = managedTextRender.getParseString();
            return error;
        }

        /// <summary>
        /// Values go to the native renderer's pixel padding setters for the X and Y axes.
        /// </summary>
        public void SetPadding(int paddingX, int paddingY){
            managedTextRender.setPaddingPixelsX(paddingX);
            managedTextRender.setPaddingPixelsY(paddingY);
        }

        /**See {@link ManagedTextRenderer#render} */

        public void Render(MTR_ImageFormat format, IntPtr buffer, int width, int height){
            // The caller owns the memory behind buffer; the pointer and dimensions are passed on
            // without any check.
            managedTextRender.render(format, buffer, width, height);
        }

        /**See {@link ManagedTextRenderer#getWidth()} */

        public int GetWidth(){
            return managedTextRender.getWidth();
        }

        /**See {@link ManagedTextRenderer#getHeight()} */

        public int GetHeight(){
            return managedTextRender.getHeight();
        }
        public int getFirstBaseline(){
            return managedTextRender.getFirstBaseline();
        }

        /**See {@link ManagedTextRenderer#getResolution()} */

        public int GetResolution(){
            return managedTextRender.getResolution();
        }

    }
}

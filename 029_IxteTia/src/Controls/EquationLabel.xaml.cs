/*
 * An Image that shows an equation rendered by CsTextRenderer in a given color. Every property
 * setter calls Update when the value actually changes. The constructor assigns fields directly,
 * then calls Init and Update, so one render happens after all settings are in place. Update first
 * looks up the shared EquationLabelCache by a tag built from every rendering input. On a miss, it
 * renders an 8-bit coverage buffer and wraps it in a palette bitmap tinted with the label's color,
 * then caches the bitmap. Render failures can be logged and, optionally, shown as an error image
 * with a tooltip.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using cstextrenderer;
using Rennetor.NData;
using Rennetor.Util;
using IxteTia.TextRenderer;
using MineLia.Util;

namespace IxteTia.Controls
{
    /// <summary>
    /// Image that renders an equation.
    /// </summary>
    public class EquationLabel : Image
    {
        #region IsLoggingEnabled property
        /// <summary>
        /// Indicates if render errors are logged.
        /// </summary>
        public bool IsLoggingEnabled { get; set; }
        #endregion
        #region IsErrorShown property
        /// <summary>
        /// Cache the visualize error flag.
        /// </summary>
        private bool visualizeError;
        /// <summary>
        /// Indicates if to show error image when equation failed.
        /// </summary>
        public bool VisualizeError
        {
            get
            {
                return visualizeError;
            }
            set
            {
                if (value != visualizeError)
                {
                    visualizeError = value;
                    Update();
                }
            }
        }
        #endregion
        #region CsFont property
        /// <summary>
        /// Cache font.
        /// </summary>
        private CsFont font;
        /// <summary>
        /// The cs font for the equation. 
        /// </summary>
        public CsFont Font
        {
            get
            {
                return font;
            }
            set
            {
                // A null-aware comparison, so setting null over null, or an equal font, does not
                // re-render.
                if (font == null ? value != null : !font.Equals(value))
                {
                    font = value;
                    Update();
                }
            }
        }
        #endregion
        #region Equation property
        /// <summary>
        /// Cache equation.
        /// </summary>
        private string equation;
        /// <summary>
        /// The equation to be rendered. 
        /// </summary>
        public string Equation
        {
            get
            {
                return equation;
            }
            set
            {
                if (!string.Equals(equation, value))
                {
                    equation = value;
                    Update();
                }
            }
        }
        #endregion
        #region Wysiwyg property
        /// <summary>
        /// Cache the Wysiwyg.
        /// </summary>
        private bool wysiwyg;
        /// <summary>
        /// The wysiwyg for the equation.
        /// </summary>
        public bool Wysiwyg
        {
            get
            {
                return wysiwyg;
            }
            set
            {
                if (wysiwyg != value)
                {
                    wysiwyg = value;
                    Update();
                }
            }
        }
        #endregion
        #region LatexEncoding property
        /// <summary>
        /// Cache the LatexEncoding.
        /// </summary>
        private bool latexEncoding;
        /// <summary>
        /// The latexEncoding for the equation if to use Latex.
        /// </summary>
        public bool LatexEncoding
        {
            get
            {
                return latexEncoding;
            }
            set
            {
                if (latexEncoding != value)
                {
                    latexEncoding = value;
                    Update();
                }
            }
        }
        #endregion
        #region Color property
        /// <summary>
        /// Cache the color.
        /// </summary>
        private Color color;
        #endregion
        #region PixelBaseline property
        /// <summary>
        /// Gets the pixel baseline, that is the pixel number of the "zero base line".
        /// </summary>
        public int PixelBaseline { get; private set; }
        #endregion
        #region private properties

        private bool m_isInitated;

        #endregion

        public EquationLabel(string equation, Color color, CsFont font = null, bool isLoggingEnabled = false, bool wysiwyg = false,
            bool latexEncoding = true, bool visualizerError = false)
        {
            this.equation = equation;
            this.font = font;
            this.wysiwyg = wysiwyg;
            // Set through the property, but Update returns early here because Init has not run
            // yet.
            VisualizeError = visualizerError;
            this.latexEncoding = latexEncoding;
            IsLoggingEnabled = isLoggingEnabled;
            // Color has no public setter, so it is fixed for the label's lifetime.
            this.color = color;

            Init();
            Update();
        }

        protected void Init()
        {
            m_isInitated = true;
        }

        protected void Update()
        {
            // Guards against property setters that run before construction has finished.
            if (!m_isInitated)
            {
                return;
            }

            if (equation != null && equation.Length > 0)
            {
                //If there is an abnormal case, we need to update the tool tip anyhow.
                ToolTip = null;
                //Find bit map.
                int pixelBaseline;
                EquationLabelCache labelCache = EquationLabelCache.GetInstance();
                // Every input that affects the bitmap is part of the key, so any two labels with
                // the same settings share one cached image. A null font concatenates as empty.
                string tag = equation + "_" + color + "_" + font + "_" + wysiwyg + "_" + latexEncoding;
                BitmapSource bmpSrc = labelCache.Get(tag, out pixelBaseline);

                if (bmpSrc == null)
                {
                    CsTextRenderer tr = new CsTextRenderer(font, wysiwyg);
                    MTR_Encoding encoding = latexEncoding ? MTR_Encoding.MTR_ENCODING_LATEX : MTR_Encoding.MTR_ENCODING_TEXT;

                    // pixelBaseline comes from the cache on a hit and from the renderer on a miss.
                    // An empty rendered size leaves bmpSrc null and adds nothing to the cache.
                    if (tr.SetText(encoding, equation))
                    {
                        int pixelWidth = tr.GetWidth();
                        int pixelHeight = tr.GetHeight();
                        pixelBaseline = tr.getFirstBaseline();

                        if (pixelWidth > 0 && pixelHeight > 0)
                        {
                            int dpi = tr.GetResolution();
                            PixelFormat pixelFormat = System.Windows.Media.PixelFormats.Indexed8;
                            // With Indexed8 (8 bits per pixel), the stride equals the width. For
                            // example, width 37 and height 12 give stride 37 and a 444-byte
                            // buffer.
                            int stride = (pixelWidth * pixelFormat.BitsPerPixel + 7) / 8;
                            byte[] pixels = new byte[stride * pixelHeight];

                            // The array is pinned so the renderer can write through a raw address
                            // without the garbage collector moving it. It is unpinned in finally
                            // even if Render throws.
                            GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
                            try
                            {
                                tr.Render(MTR_ImageFormat.MTR_IMAGE_FORMAT_8BPP_BLACK_ALPHA, handle.AddrOfPinnedObject(), pixelWidth, pixelHeight);
                            }
                            finally
                            {
                                handle.Free();
                            }

                            // Create Color Table
                            List<Color> table = new List<Color>();
                            // Each palette entry has the label's RGB with alpha equal to its
                            // index. Each rendered byte therefore becomes the opacity of the label
                            // color: 0 is transparent and 255 is solid.
                            for (int index = 0; index < 256; index++)
                            {
                                // This local shadows the color field, which is why the field is
                                // read through this.color.
                                Color color = new Color();
                                color.R = this.color.R;
                                color.G = this.color.G;
                                color.B = this.color.B;
                                color.A = (byte)index;

                                table.Add(color);
                            }

                            BitmapPalette myPalette = new BitmapPalette(table);

                            // Create the bitmap from the pixels.
                            bmpSrc = BitmapSource.Create(pixelWidth, pixelHeight, dpi, dpi, pixelFormat, myPalette, pixels, stride);

                            labelCache.Add(tag, bmpSrc, pixelBaseline);
                        }
                    }
                    else
                    {
                        // Failures are never cached, so the equation is parsed again on each later
                        // Update.
                        if (IsLoggingEnabled)
                        {
                            CsTextRendererErrorLogger.Log(tr.GetErrorInfo());
                        }

                        if (visualizeError)
                        {
                            CsTextRenderer.ErrorInfo errorInfo = tr.GetErrorInfo();
                            // An empty parse error falls back to a fixed key. Either string is
                            // passed through FlLocale.getString before becoming the tooltip.
                            String errorInfoString = "".Equals(errorInfo.ParseError) ? "#LaTeX parse error" : errorInfo.ParseError;
                            ToolTip = FlLocale.getString(errorInfoString);
                            bmpSrc = WidgetUtil.GetImageSource("error.png");
                        }
                    }
                }

                PixelBaseline = pixelBaseline;
                Source = bmpSrc;
            }
            else
            {
                // A null or empty equation clears both the image and the baseline.
                PixelBaseline = 0;
                Source = null;
            }
        }
    }
}

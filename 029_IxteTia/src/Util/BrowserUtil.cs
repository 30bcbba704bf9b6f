/*
 * Browser helpers for WPF WebBrowser controls: navigating with localized error pages, showing HTML
 * through temporary files, setting cookies through wininet, reading query parameters, and exposing
 * a script-callable object. CustomDialogOptions relabels and resizes message box buttons. It
 * installs a per-thread hook that catches each standard dialog's WM_INITDIALOG, walks the child
 * buttons, and moves them to fit the new text. The required order is: set Yes, No and Cancel, call
 * BeginHook, show the box, then call EndHook, which removes the hook and clears the labels.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Navigation;
using System;
using System.Text;
using Rennetor.Util;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace IxteTia.Util
{
    public class BrowserUtil
    {
        /// <summary>
        /// Inline CSS placed inside the span tag of the generated error pages.
        /// </summary>
        public const string HTML_ERROR_STYLE_STRING = "style=\"color:red; font-family: Verdana,Arial,Helvetica;font-size: 10pt;\"";

        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetSetCookieEx(string url, string cookieName,
           StringBuilder cookieData, int dwFlags, IntPtr dwReserved);

        //method to handle Navigating to Uri
        public static void NavigateToURI(WebBrowser browser, String uriString)
        {
            // handling User Input of String to Uri
            try
            {
                // Relative or malformed strings make the Uri constructor throw UriFormatException
                // and get the "Malformed_uri" page. Any other exception, including one from
                // Navigate, gets the generic page.
                Uri uri = new Uri(uriString);
                browser.Navigate(uri);
            }
            catch (UriFormatException e)
            {
                showError(browser, e,
                    FlLocale.getString("Malformed_uri"),
                    uriString);
            }
            catch (Exception ex)
            {
                showError(browser, ex,
                    FlLocale.getString("Failed_to_show_URI"),
                    uriString);
            }
        }
        
        private static void showError(WebBrowser browser, Exception e,
                String msg, string uriString) {
            // msg is inserted as-is, while the exception text and the URI are HTML-encoded below
            // so that characters such as < and & show as text.
            String html = "<html><meta http-equiv='Content-Type' content='text/html; charset=utf-8'>" +
                  "<span " + HTML_ERROR_STYLE_STRING + ">" + msg;

            if (e.Message != null) {
                html += "<p>" + System.Net.WebUtility.HtmlEncode(e.Message);         
            }

            html += "<p>URI: " + System.Net.WebUtility.HtmlEncode(uriString);
            html += "</span></html>";

            NavigateToStringSafe(browser, html);
        }

		/// <summary>
		/// WebBrowser shows the page from a temporary .html file instead of an in-memory string.
		/// The file stays in place while the page is displayed.
		/// </summary>
		public static void NavigateToStringSafe(WebBrowser browser, String page)
		{
            string path = SystemUtil.GetTempFilePath(".html");
            File.WriteAllText(path, page);

            Uri uri = new Uri(path);
            browser.Navigate(uri);

            // The variable is declared first and assigned after, so the lambda can refer to itself
            // and unsubscribe.
            NavigatedEventHandler tempDeleter = null;
            tempDeleter = (s, e) =>
            {
                // Navigating to the temp file also raises Navigated, and this check ignores that
                // event. The first completed navigation to any other URI deletes the file and
                // removes the handler.
                if (!uri.Equals(e.Uri))
                {
                    File.Delete(path);
                    browser.Navigated -= tempDeleter;
                }
            };
            browser.Navigated += tempDeleter; 
		}
		
        public static void showPageAndRefresh(WebBrowser browser, string resource, bool isPage)
        {
            // determine whether HTML or URI
            if (isPage)
            {
                browser.NavigateToString(resource); 
            }
            else
            {
                browser.Navigate(resource);
            }
            // Refresh can throw COMException, for example right after NavigateToString, and that
            // case is deliberately ignored.
            try
            {
                browser.Refresh();
            }
            catch(System.Runtime.InteropServices.COMException)
            {
            }
        }

        /// <summary>
        /// Expects exactly two entries: index 0 holds the cookie string and index 1 the URL it
        /// applies to. Any other count does nothing.
        /// </summary>
        public static void setCookie(WebBrowser browser, List<String> cookie)
        {
            if (cookie.Count != 2)
            {
                return;
            }

            string uri = cookie.ElementAt(1);
            string cookieString = cookie.ElementAt(0);
            // The cookie string uses "name=value; name2=value2" form. Each pair is set separately,
            // with flags 0 and no reserved pointer.
            foreach (string entry in cookieString.Split(';'))
            {
                // Splits only at the first '=', so "a=b=c" sets cookie a to "b=c". Entries with no
                // '=' are skipped, and names and values are trimmed.
                string[] nameValue = entry.Split(new[] { '=' }, 2);
                if (nameValue.Length > 1)
                {
                    InternetSetCookieEx(uri, nameValue[0].Trim(),
                         new StringBuilder(nameValue[1].Trim()), 0, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Only "downloadCallback" is recognized. It becomes ObjectForScripting, which page script
        /// reaches through window.external. Any other name leaves the browser unchanged.
        /// </summary>
        public static void RegisterCallbackFunction(MainWindow mainWindow, WebBrowser browser, string functionName)
        {
            if (functionName.Equals("downloadCallback"))
            {
                DownloadModelsBrowserFunction downloadModelsBrowserFunction = new DownloadModelsBrowserFunction(mainWindow);
                browser.ObjectForScripting = downloadModelsBrowserFunction;
            }
        }

        /// <summary>
        /// Returns the raw value of the first matching parameter without URL-decoding, or null when
        /// the parameter is absent or the query is empty. For example, "?a=1&amp;b=2" with "b"
        /// returns "2".
        /// </summary>
        public static string GetQueryParameterValue(Uri uri, string parameterName)
        {
            string value = uri.Query;

            // Uri.Query starts with '?', so a length of 1 or less means there are no parameters,
            // and Substring(1) drops the '?'.
            if (value != null && value.Length > 1)
            {
                value = value.Substring(1);
                string[] queryParameters = value.Split('&');

                foreach (var parameter in queryParameters)
                {
                    var elements = parameter.Split('=');

                    // Only even indexes are compared as names. "k=v=w" checks only k and would
                    // return v, and a bare "flag" with no '=' is never matched.
                    for (int i = 0; i < elements.Length - 1; i += 2)
                    {
                        if (elements[i] == parameterName)
                        {
                            return elements[i + 1];
                        }
                    }
                }
            }
            return null;
        }

    }

    /////////////////////////////////////////////////////////////
    // Following classes are used to custom MessageBox button name

    class CustomDialogOptions
    {
        /// <summary>
        /// P/Invoke declarations for user32 window, hook and dialog functions used by the button
        /// relabeling code below.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight,
        [MarshalAs(UnmanagedType.Bool)] bool bRepaint);

        [DllImport("user32.dll")]
        private static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ScreenToClient(IntPtr hWnd, ref CustomDialogOptions.POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern long GetWindowRect(IntPtr hWnd, ref System.Drawing.Rectangle lpRect);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y,int cx, 
        int cy, uint uFlags);

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, Int32 Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern IntPtr SetWindowsHookEx(int idHook, WinHookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll")]
        static extern int UnhookWindowsHookEx(IntPtr idHook);

        [DllImport("user32.dll")]
        static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxLength);

        [DllImport("user32.dll")]
        static extern int EndDialog(IntPtr hDlg, IntPtr nResult);

        [DllImport("user32.dll")]
        static extern bool EnumChildWindows(IntPtr hWndParent, EnumChildProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        static extern int GetDlgCtrlID(IntPtr hwndCtl);

        [DllImport("user32.dll")]
        static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern bool SetWindowText(IntPtr hWnd, string lpString);

        /// <summary>
        /// Layout-compatible with the Win32 POINT for ScreenToClient. The implicit conversions let
        /// CalculatePos return System.Drawing.Point values.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y; 

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            public static implicit operator System.Drawing.Point(POINT p)
            {
                return new System.Drawing.Point(p.X, p.Y);
            }

            public static implicit operator POINT(System.Drawing.Point p)
            {
                return new POINT(p.X, p.Y);
            }
        }

        /// <summary>
        /// Field order matches the Win32 CWPRETSTRUCT that a WH_CALLWNDPROCRET hook receives
        /// through lParam.
        /// </summary>
        public struct CWPRETSTRUCT
        {
            public IntPtr lResult;
            public IntPtr lParam;
            public IntPtr wParam;
            public UInt32 message;
            public IntPtr hwnd;
        }

        // window hook
        private const int WH_CALLWNDPROCRET = 12;
        // windows message
        private const int WM_DESTROY = 0x02;
        private const int WM_INITDIALOG = 0x0110;
        private const int WM_TIMER = 0x0113;
        private const int WM_USER = 0x0400;
        private const int DM_GETDEFID = WM_USER + 0;
        // window message button id
        private const int BTN_Cancel = 2;
        private const int BTN_Yes = 6;
        private const int BTN_No = 7;
        // SetWindowsPos flags
        private const uint SWP_NOZORDER = 0x0004;

        /// <summary>
        /// The delegates are kept in static fields so they stay reachable while native code holds
        /// function pointers to them.
        /// </summary>
        static WinHookProc hookProc;
        static EnumChildProc enumProc;

        /// <summary>
        /// Hook handle and button count are per thread, because the hook is installed only for the
        /// thread that calls BeginHook.
        /// </summary>
        [ThreadStatic]
        static IntPtr hHook;
        [ThreadStatic]
        static int nButton;

        /// <summary>
        /// -1 means not yet computed; CalculateTextWidth fills it once and reuses it.
        /// </summary>
        static double ratioDpiX = -1;

        /// <summary>
        /// Button labels read during relabeling. Callers set them before showing the box, and
        /// EndHook resets them to empty.
        /// </summary>
        public static string Yes = "";
        public static string No = "";
        public static string Cancel = "";

        static CustomDialogOptions()
        {
            hookProc = new WinHookProc(MessageBoxHookProc);
            enumProc = new EnumChildProc(EnumeWndProc);
            hHook = IntPtr.Zero;
        }

        public static void BeginHook()
        {
            // Only one hook per thread is allowed; EndHook must run before the next BeginHook.
            if(hHook != IntPtr.Zero)
            {
                throw new System.NotSupportedException("Hook has been launched, end it up first!");
            }
            // WH_CALLWNDPROCRET hook on the current native thread with no module handle, so it
            // sees each message only after the window procedure has handled it.
            hHook = SetWindowsHookEx(WH_CALLWNDPROCRET, hookProc, IntPtr.Zero, AppDomain.GetCurrentThreadId());
        }

        public static void EndHook()
        {
            if (hHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hHook);
                hHook = IntPtr.Zero;
            }
            // Labels are cleared even when no hook was active.
            ReInit();
        }

        private static void ReInit()
        {
            Yes = "";
            No = "";
            Cancel = "";
        }

        //////////////////////////////////////////////////////////////////////////////////
        // private static methods

        private static IntPtr MessageBoxHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Hook callback: a negative nCode must be passed on without processing. Otherwise it
            // reacts only to WM_INITDIALOG on windows of the standard dialog class "#32770", when
            // the buttons already exist.
            if (nCode < 0) return CallNextHookEx(hHook, nCode, wParam, lParam);
            CWPRETSTRUCT msg = (CWPRETSTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(CWPRETSTRUCT));
            IntPtr hook = CustomDialogOptions.hHook;

            if (msg.message == (UInt32)WM_INITDIALOG)
            {
                StringBuilder lpClassName = new StringBuilder(10);
                GetClassName(msg.hwnd, lpClassName, lpClassName.Capacity);
                if (lpClassName.ToString() == "#32770")//WS_POPUP|WS_DLGFRAME|WS_SYSMENU|WS_CLIPSIBLINGS|WS_VISIBLE|DS_MODALFRAME
                {
                    // Reset before enumerating, so the count covers only this dialog's Yes, No and
                    // Cancel buttons.
                    nButton = 0;
                    bool ret = EnumChildWindows(msg.hwnd, enumProc, IntPtr.Zero);
                    // When exactly one button was relabeled, the control with the Cancel ID is
                    // given the Yes text.
                    if (nButton == 1)
                    {
                        IntPtr hCancel = GetDlgItem(msg.hwnd, BTN_Cancel);
                        if (hCancel != IntPtr.Zero)
                        {
                            SetWindowText(hCancel, Yes);
                        }
                    }
                }
            }

            // Every message is passed to the next hook, including dialogs that were changed.
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }

        /// <summary>
        /// EnumChildWindows callback. It always returns true, so enumeration continues through
        /// every child. A 10-character buffer is enough for "Button", and longer class names are
        /// truncated and never match.
        /// </summary>
        private static bool EnumeWndProc(IntPtr hWnd, IntPtr lParam)
        {
            //check if the window is a child button

            StringBuilder lpClassName = new StringBuilder(10);
            GetClassName(hWnd, lpClassName, lpClassName.Capacity);
            if (lpClassName.ToString() == "Button")
            {
                string text = "";
                int ctlId = GetDlgCtrlID(hWnd);
                switch (ctlId)
                {
                    case BTN_Cancel:
                        text = Cancel;
                        break;
                    case BTN_Yes:
                        text = Yes;
                        break;
                    case BTN_No:
                        text = No;
                        break;
                    default:
                        // Buttons with other IDs keep their text and size.
                        return true;
                }
                SetWindowText(hWnd, text);
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
                GetWindowRect(hWnd, ref rect);
                int left = rect.Left, top = rect.Top, width = rect.Width, height = rect.Height;
                POINT lt = new POINT(left, top), rb = new POINT(width, height);
                int defaultWidth = rb.X - lt.X;
                ScreenToClient(GetParent(hWnd), ref lt);
                ScreenToClient(GetParent(hWnd), ref rb);

                // refresh the size according to the text
                int textLength = CalculateTextWidth(text);
                // Buttons only grow: the width is the larger of the measured text width and the
                // button's default width.
                textLength = (textLength > defaultWidth) ? textLength : defaultWidth;

                // After sizing, CalculatePos moves the button left so the enlarged buttons don't
                // overlap; the height is kept.
                POINT ptWnd = CalculatePos(ctlId, defaultWidth, textLength,lt,rb);
                MoveWindow(hWnd, ptWnd.X, ptWnd.Y, textLength, rb.Y - lt.Y, true);                
                // Counts buttons relabeled in this dialog, read by MessageBoxHookProc after
                // enumeration.
                nButton = nButton + 1;
            }

            return true;
        }

        // Calculate actual width according to text size in the message button
        // @params
        //      ctlId The button control id
        //      defaultWidth Default width of this button as laid out by the message box
        //      textLength Actual width needed to show the whole text (if one button)
        //      lt left-top point of this button
        //      rb right-bottom point of this button
        static POINT CalculatePos(int ctlId, int defaultWidth, int textLength, POINT lt, POINT rb)
        {
            // Position of one button after every button has grown by GetOffset. On XP the row
            // grows evenly about its center, and elsewhere the row stays anchored at its right
            // edge. IDs other than Yes, No and Cancel keep lt.
            bool isXp = SystemUtil.IsWindowsXP;

            if (isXp)
            {
                // windows xp is quite different
                if (ctlId == BTN_Yes)
                {
                    // For XP, take Yes growing 20, No 10 and Cancel 0, for 30 in total and a half
                    // of 15. Yes moves left 15, No moves 15 − 20 = −5 (5 right), and Cancel moves
                    // 15 − 20 − 10 = −15 (15 right). The row then widens by 15 on each side.
                    int offset = GetOffset(No, defaultWidth);
                    offset += GetOffset(Cancel, defaultWidth);
                    offset += GetOffset(Yes, defaultWidth);

                    // move the whole dialog
                    return new POINT(lt.X - offset / 2, lt.Y);
                }

                if (ctlId == BTN_No)
                {
                    int offset = GetOffset(Yes, defaultWidth) + GetOffset(No, defaultWidth) + GetOffset(Cancel, defaultWidth);
                    offset /= 2;
                    offset -= GetOffset(Yes, defaultWidth);
                    return new POINT(lt.X - offset, lt.Y);
                }

                if (ctlId == BTN_Cancel)
                {
                    int offset = GetOffset(Yes, defaultWidth) + GetOffset(No, defaultWidth) + GetOffset(Cancel, defaultWidth);
                    offset /= 2;
                    offset -= GetOffset(Yes, defaultWidth);
                    offset -= GetOffset(No, defaultWidth);
                    return new POINT(lt.X - offset, lt.Y);
                } 
                return lt;
            }

            // Outside XP each button moves left by its own growth plus the growth of every button
            // to its right. For example, if Cancel grows 12 and No grows 8, Cancel moves 12, No
            // moves 20, and Yes moves 20 plus its own growth.
            if (ctlId == BTN_Cancel)
            {
                int length = textLength - defaultWidth;
                return new System.Drawing.Point(lt.X - length, lt.Y);
            }

            if (ctlId == BTN_No)
            {
                int length = GetOffset(Cancel, defaultWidth);
                length += textLength - defaultWidth;
                return new System.Drawing.Point(lt.X - length, lt.Y);
            }

            if (ctlId == BTN_Yes)
            {
                int length = GetOffset(No, defaultWidth);
                length += GetOffset(Cancel, defaultWidth);                
                length += textLength - defaultWidth;
                return new System.Drawing.Point(lt.X - length, lt.Y);
            }

            return lt;
        }

        // Calculate offset between text width and default button width
        static int GetOffset(string text, int defaultWidth)
        {
            // An empty label adds no growth. Otherwise the result is how far the measured width
            // exceeds the default; for example, 90 against 75 gives 15, and anything not wider
            // gives 0.
            if (text.Equals(""))
            {
                return 0;
            }

            int textLength = CalculateTextWidth(text);
            if (textLength > defaultWidth)
            {
                return textLength - defaultWidth;
            }
            return 0;
        }

        // Calculate the width for displaying the text of button  
        static int CalculateTextWidth(string context)
        {
            // A TextBlock measured with unlimited space gives its natural width in
            // device-independent units (1/96 inch).
            System.Windows.Controls.TextBlock textBlock = new TextBlock();
            textBlock.Text = context; // The text
            textBlock.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));

            // The DPI ratio is read once from a screen Graphics and cached, so later calls skip
            // the GDI query.
            if(ratioDpiX < 0)
            {
                // First call, need to calculate the Dpi scale ration
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    // For example, 60 units at 144 dpi gives a ratio of 1.5, so the result is
                    // (int)(60 × 1.5) + 16 = 106 pixels.
                    ratioDpiX = graphics.DpiX / 96;
                }
            }
            // 16 is the offset between one word and button's border
            return (int)(textBlock.DesiredSize.Width * ratioDpiX) + 16;
        }

        ///////////////////////////////////////////////////////////////////
        //  Function delegates
        ///////////////////////////////////////////////////////////////////

        delegate IntPtr WinHookProc(int nCode, IntPtr wParam, IntPtr lParam);

        // Define a delegate that encapsulates a called-back function for
        // use by any top-level or child window being enumerated.
        delegate bool EnumChildProc(IntPtr hWnd, IntPtr lParam);
    }


    //the COM visuable class is used to connect Javascript with C# code (mainWindow interface)
    [ComVisible(true)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public class DownloadModelsBrowserFunction
    {
        /// <summary>
        /// Window whose command manager runs the download requested by page script.
        /// </summary>
        private MainWindow mainWindow;

        public DownloadModelsBrowserFunction(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// Called from page script with comma-separated model IDs. Splitting doesn't trim, so "a,
        /// b" yields "a" and " b".
        /// </summary>
        public void DownloadCallback(String modelIds)
        {
            mainWindow.CommandManager.Run(
                            new IxteTia.Bridge.DownloadModelsCommand(mainWindow,
                                    modelIds.Split(','))
                    );
        }
    }
}

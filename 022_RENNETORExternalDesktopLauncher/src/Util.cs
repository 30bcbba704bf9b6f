/*
 * Supports embedding desktop views in Windows Forms host windows and maps view identifier strings
 * to view enum values. Utils detects win32 or win64 from its own install folder, which Launcher
 * uses to choose paths. EmbedView turns a view contract from the initializer into a WPF element
 * inside an ElementHost. The translation and id listing back the UtilsBase overrides, and
 * Extensions runs a delegate on a control's own thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using MineLia;
using System.AddIn.Pipeline;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using System.ComponentModel;
using System.Windows.Forms;

namespace RENNETOR.External.DesktopLauncher
{

    static class Extensions
    {
        /// <summary>
        /// Runs the action synchronously on the control's thread, marshaling with Invoke only when
        /// called from another thread.
        /// </summary>
        public static void InvokeIfNecessary(this ISynchronizeInvoke control, MethodInvoker action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action,null);
            }
            else
            {
                action();
            }
        }
    }

    public class Utils : UtilsBase
    {

        internal enum Platform
        {
            X86,
            X64
        }

        /// <summary>
        /// Derived from this assembly's location on each read. A containing folder name ending in
        /// "win32" gives X86, and anything else, including a null location, gives X64. Example:
        /// ...\bin\win32\x.dll gives X86.
        /// </summary>
        internal static Platform TargetPlatform {

            get
            {
                
                string executingCodeFile = Assembly.GetExecutingAssembly().Location;

                if (executingCodeFile != null)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(executingCodeFile);
                    if (Path.GetDirectoryName(dirInfo.FullName).EndsWith("win32"))
                    {
                        return Platform.X86;
                    }
                        
                }
                return Platform.X64;
            }
        }


        /// <summary>
        ///     Embeds the view into the specified container.
        /// </summary>
        /// <param name="viewID"> The view identifier.</param>
        /// <param name="mainWindowInitializer">The main window initializer providing the view.</param>
        /// <param name="host">The container</param>
        public static void EmbedView(string viewID, IMainWindowInitializer mainWindowInitializer, System.Windows.Forms.Control host)
        {
            // With a null host the call does nothing and the view contract is never requested.
            if (host == null) return;

            var addInAdapter = mainWindowInitializer.GetViewHandleContract(viewID);
               
            var elementHost = new System.Windows.Forms.Integration.ElementHost();
            elementHost.Top = 30;
            elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            // The add-in pipeline adapter converts the contract from the initializer into a WPF
            // element, which the ElementHost renders inside the Forms control, filling it.
            elementHost.Child = FrameworkElementAdapters.ContractToViewAdapter(addInAdapter);
            // Creates the host's handle before it is added to the container.
            elementHost.CreateControl();
            host.Controls.Add(elementHost);
        }

        public override RennetorView GetRennetorView(string viewID)
        {
            return TranslateToRennetorView(viewID);
        }

        /// <summary>
        /// Uses an exact, case-sensitive match. Any other id, including null, falls back to
        /// CsWINDOW, which differs from the WINDOW returned for "window".
        /// </summary>
        public static RennetorView TranslateToRennetorView(string viewID)
        {
            RennetorView view = RennetorView.Undefined;
            switch (viewID)
            {
                case "canvasview":
                    view = RennetorView.Graphics;
                    break;
                case "log":
                    view = RennetorView.Log;
                    break;
                case "message":
                    view = RennetorView.Message;
                    break;
                case "results_table":
                    view = RennetorView.ResultsTable;
                    break;
                case "settings":
                    view = RennetorView.Settings;
                    break;
                case "modeltree":
                    view = RennetorView.ModelBuilder;
                    break;
                case "progress":
                    view = RennetorView.Progress;
                    break;
                case "builder_area":
                    view = RennetorView.BuilderArea;
                    break;
                case "external_process":
                    view = RennetorView.ExternalProcess;
                    break;
                case "fullwindow":
                    view = RennetorView.FullWindow;
                    break;
                case "helpview":
                    view = RennetorView.HelpView;
                    break;
                case "material_picker":
                    view = RennetorView.MaterialPicker;
                    break;
                case "add_physics":
                    view = RennetorView.Add_Physics;
                    break;
                case "add_study":
                    view = RennetorView.Add_Study;
                    break;
                case "window":
                    view = RennetorView.PlotWindowPrefix;
                    break;
                case "reportpreview":
                    view = RennetorView.ReportPreview;
                    break;
            }
            return view;
        }

        public override IEnumerable<string> GetViewIds()
        {
            // Reflects over the public static string fields of Views, constants included, and
            // returns their values. Reflection does not guarantee field order, so callers should
            // not rely on it.
            return typeof(Views).GetFields().Where(fi => fi.IsStatic && fi.FieldType.Equals(typeof(string))).Select(fi => (string)fi.GetValue(null));
        }
    }
}

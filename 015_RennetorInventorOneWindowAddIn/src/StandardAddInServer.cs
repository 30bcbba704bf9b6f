/*
 * Inventor add-in entry class. The constructor hooks assembly resolution so that dependent
 * libraries load from folders relative to this add-in's location. InitializeOneWindow creates and
 * activates one OneWindowAddin only when the version check allows. Deactivate tears the add-in
 * down and releases the Inventor COM application object. The static highestOneWindow flag links
 * these parts: while it is false, FindAssembly resolves nothing. Automation wraps the current
 * OneWindowAddin for use by other programs.
 */
using System;
using System.Runtime.InteropServices;
using Inventor;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using File = System.IO.File;

namespace Rennetor.InventorOneWindowAddIn
{
    [Guid("CA2DB7D3-E28C-42F8-BCDC-1212F97AFD7D")]
    public partial class StandardAddInServer : ApplicationAddInServer
    {
        #region Generated

        /// <summary>
        /// Matches the Guid attribute on the class and is passed to OneWindowAddin as its server
        /// id.
        /// </summary>
        public const string m_serverId = "CA2DB7D3-E28C-42F8-BCDC-1212F97AFD7D";

        private Inventor.Application m_inventorApplication;
        private ApplicationAddInSite m_applicationAddInSite;
        private bool m_firstTime;
        /// <summary>
        /// Static so the static FindAssembly can read it. Only InitializeOneWindow in this class
        /// sets it.
        /// </summary>
        public static bool highestOneWindow = false;
        private OneWindowAddin m_oneWindowAddin = null;

        internal static Platform TargetPlatform
        {
            get
            {
                // Decided by the bitness of the running process, not of the operating system.
                if (System.Environment.Is64BitProcess)
                    return Platform.X64;
                else
                    return Platform.X86;
            }
        }

        internal enum Platform
        {
            X86,
            X64
        }

        #endregion

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public StandardAddInServer()
            : base()
        {
            // Attach the AssemblyResolve event.
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(FindAssembly);
        }

        /// <summary>
        /// The event handler for AssemblyResolve.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static Assembly FindAssembly(object sender, ResolveEventArgs args)
        {
            // Returning null tells the runtime this handler has no assembly, so its default
            // failure handling applies.
            if (!highestOneWindow) return null;
            try
            {
                if (args.Name.EndsWith("cslivelinkinv.dll")) return null;

                // Reduces a display name such as "csgraphics_wpf_common, Version=...,
                // Culture=neutral" to its simple name "csgraphics_wpf_common".
                AssemblyName assemblyName = new AssemblyName(args.Name);

                string assemblyToResolve = assemblyName.Name;

                string currentPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                if (currentPath == null) return null;

                if (assemblyToResolve.Equals("csgraphics_mgdevents") ||
                    assemblyToResolve.Equals("csgraphics_wpf_common"))
                {
                    // Walks four folders up from the add-in folder into lib\win32 or lib\win64.
                    // For example, from C:\a\b\c\d\e the path resolves to
                    // C:\a\lib\win64\<name>.dll.
                    string pathToAssembly = TargetPlatform == Platform.X86 ?
                        Path.Combine(currentPath, @"..\..\..\..\lib\win32\" + assemblyToResolve + ".dll")
                        : Path.Combine(currentPath, @"..\..\..\..\lib\win64\" + assemblyToResolve + ".dll");
                    pathToAssembly = pathToAssembly.Replace("/", "\\");

                    Trace.WriteLine("Assembly path = " + pathToAssembly);

                    if (!File.Exists(pathToAssembly)) return null;

                    return Assembly.UnsafeLoadFrom(pathToAssembly);
                }

                if (assemblyToResolve.Equals("cscomactivex") ||
                    assemblyToResolve.Equals("csfendatix") ||
                    assemblyToResolve.Equals("RENNETOR.External.DesktopLauncher") ||
                    assemblyToResolve.Equals("csrenderbridge") ||
                    assemblyToResolve.Equals("MainWindowInitializer")
                    )
                {
                    // Walks two folders up into Common\win32 or Common\win64, chosen by process
                    // bitness.
                    string pathToAssembly = TargetPlatform == Platform.X86 ?
                       Path.Combine(currentPath, @"..\..\Common\win32\" + assemblyToResolve + ".dll")
                       : Path.Combine(currentPath, @"..\..\Common\win64\" + assemblyToResolve + ".dll");

                    if (!File.Exists(pathToAssembly)) return null;

                    return Assembly.LoadFrom(pathToAssembly);
                }

                if (assemblyToResolve.Equals("csaddinimplementation"))
                {
                    string pathToAssembly = Path.Combine(currentPath, assemblyToResolve + ".dll");

                    if (!File.Exists(pathToAssembly)) return null;

                    return Assembly.LoadFrom(pathToAssembly);
                }

                // Any other name is left to normal resolution.
                return null;
            }
            catch (Exception ex)
            {
                // Resolution errors are only traced, and null is returned so the load fails in the
                // normal way.
                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex);
                return null;
            }
        }

        #region ApplicationAddInServer Members

        private void InitializeOneWindow()
        {
            var oneWindowVersion = VersionHandler.GetRENNETORVersion(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Only when the version check passes is the add-in created. A second call while an
            // instance exists does nothing more.
            if (VersionHandler.LoadThisOneWindowVersion(m_inventorApplication, System.Reflection.Assembly.GetExecutingAssembly()))
            {
                Trace.WriteLine("Loading One Window version " + oneWindowVersion);

                if (m_oneWindowAddin == null)
                {
                    // Set before construction, so that assemblies requested while the add-in is
                    // created and activated already go through FindAssembly.
                    highestOneWindow = true;
                    m_oneWindowAddin = new OneWindowAddin(m_serverId);
                    m_oneWindowAddin.Activate(m_applicationAddInSite, m_firstTime);
                }
            }
            else
            {
                highestOneWindow = false;
                Trace.WriteLine("Skipped loading One Window version " + oneWindowVersion);
            }
        }

        /// <summary>
        /// Deactivates and drops the add-in before releasing the Inventor application object. Then
        /// it waits for finalizers and runs a collection so released COM wrappers are freed
        /// promptly.
        /// </summary>
        public void Deactivate()
        {
            // Give graphics handler chance to release resources if necessary
            if (m_oneWindowAddin != null)
            {
                m_oneWindowAddin.Deactivate();
                m_oneWindowAddin = null;
            }

            // Release objects.
            if (System.Runtime.InteropServices.Marshal.IsComObject(m_inventorApplication)) System.Runtime.InteropServices.Marshal.ReleaseComObject(m_inventorApplication);
            m_inventorApplication = null;

            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }


        public void ExecuteCommand(int commandID)
        {
        }


        /// <summary>
        /// Each get returns a new wrapper around the current add-in, which is null if none was
        /// created or it was deactivated.
        /// </summary>
        public object Automation
        {
            get
            {
                // This property is provided to allow an Addin to expose an API
                // of its own to other programs. Typically, this  would be done by
                // implementing the AddIn's API interface in a class and returning
                // that class object through this property.
                return new OneWindowAutomation(m_oneWindowAddin);
            }
        }

        public bool IsOneWindowAddin()
        {
            // true means it is possible to load highest one of one window, false skip loading

            return true;
        }

        #endregion ApplicationAddInServer Members.
    }


    /// <summary>
    /// Object to be used as Automation property value.
    /// </summary>
    public class OneWindowAutomation
    {
        /// <summary>
        /// The wrapper keeps the instance it was created with. Setting the server's field to null
        /// later does not change it.
        /// </summary>
        AutomationInterface _oneWindowAddin;
        public OneWindowAutomation(AutomationInterface oneWindowAddin)
        {
            _oneWindowAddin = oneWindowAddin;
        }

        /// <summary>
        /// Check if you are connected to an One Window Addin version.
        /// </summary>
        /// <returns>true, the plugin is an One Window plugin, else false</returns>
        public bool IsOneWindowAddin()
        {
            return true;
        }

        /// <summary>
        /// Method for GUI to notify OneWindow side It is exporting to CS.
        /// </summary>
        public void ModelIsBeingExportedByLiveLink(bool preExport)
        {
            // The null check lets the call do nothing when the wrapper was created without an
            // add-in.
            if (_oneWindowAddin != null)
                _oneWindowAddin.ModelIsBeingExportedByLiveLink(preExport);
        }
    }
}

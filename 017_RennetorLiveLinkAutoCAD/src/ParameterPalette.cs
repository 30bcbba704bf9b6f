/*
 * Builds and shows a dockable AutoCAD palette set that hosts a parameter grid in an ElementHost.
 * Show creates a separate PaletteSet, stored in a static field, rather than showing this instance
 * itself. Before building it, Show disposes any previous palette set held in that field. It adds
 * an optional icon, picks a grid by AutoCAD version and the COLORTHEME setting, and places the
 * palette near the main window. The grid's done event hides the palette, and a lock-mode handler
 * vetoes the params command while the palette is visible.
 */
using System;
using System.Drawing;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms.Integration;
using Rennetor.LiveLink.AutoCAD.Gui;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace Rennetor.LiveLink.AutoCAD
{	
	public class ParameterPalette : PaletteSet
	{
        /// <summary>
        /// Minimum width and height in pixels for the palette set.
        /// </summary>
        private readonly int PALETTE_WIDTH = 300;
        private readonly int PALETTE_HEIGHT = 250;
		private ITransactionManager _TransactionManager;
        /// <summary>
        /// Static, so it is shared by every instance; it holds the palette set that Show created
        /// last.
        /// </summary>
        private static PaletteSet _paletteSet;
        /// <summary>
        /// Keeps the GetHicon handle so it can be freed with DestroyIcon, because Icon.FromHandle
        /// does not take ownership of the handle.
        /// </summary>
        private static IntPtr _iconHandle = IntPtr.Zero;

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);
			
		public ParameterPalette() : base("") {}

        public ParameterPalette(ITransactionManager transactionManager) : base(string.Empty) 
        { 
            _TransactionManager = transactionManager;
            // Subscribed at construction, so OnLockModeChanged runs for every document lock-mode
            // change from then on.
            Active.Documents.DocumentLockModeChanged += OnLockModeChanged;
            
        }
		
		public ParameterPalette(string name) : base(name) 
		{
			Show();

			// On hide or show state changes, the handler points the static field back at this
			// instance before calling OnHide or OnShow.
			_paletteSet.StateChanged += (s, e) =>
            {
                if (e.NewState == StateEventIndex.Hide)
                {
                    _paletteSet = this;
                    OnHide(); 
                }
                else if (e.NewState == StateEventIndex.Show)
                {
                    _paletteSet = this;
                    OnShow();
                }
            };
		}
		
		public new void Show()
		{
		    // When the field holds a different palette set, that set is hidden, disposed and its
		    // icon handle released before the replacement is built.
		    if (_paletteSet != null && !ReferenceEquals(_paletteSet, this))
		    {
		        _paletteSet.Visible = false;
		        _paletteSet.Dispose();
		        if (_iconHandle != IntPtr.Zero)
		        {
		            DestroyIcon(_iconHandle);
		            _iconHandle = IntPtr.Zero;
		        }
		    }
		    // The fixed GUID lets AutoCAD persist this palette's docking and size state between
		    // sessions.
		    _paletteSet = new PaletteSet("RENNETOR Parameter Selection",new Guid("{5922E2EE-042D-48A2-A2FF-A9D1A7EBC24F}"));
			_paletteSet.Style = PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.NameEditable;
            var @dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            string logoPath = Path.Combine(dir, "Autodesk",
                "ApplicationPlugins", "LiveLinkforRENNETOR.bundle", "Contents",
                "Resources", "rennetor_logo.bmp");
            // The icon is optional; if the bitmap is missing, the palette appears without one.
            if(File.Exists(logoPath))
            {
                // The bitmap is disposed here, but the icon handle from GetHicon stays valid until
                // DestroyIcon is called.
                using (Bitmap img = (Bitmap)Image.FromFile(logoPath))
                {
                    _iconHandle = img.GetHicon();
                    Icon icon = Icon.FromHandle(_iconHandle);
                    _paletteSet.SetIcon(icon);
                }
            }
			//palette width and height
			_paletteSet.MinimumSize = new System.Drawing.Size(PALETTE_WIDTH, PALETTE_HEIGHT);
			
			ElementHost host = new ElementHost();
            // For example, major version 20 with COLORTHEME 0 gets DarkParameterDataGrid, while
            // version 19 always gets ParameterDataGrid.
            if(Application.Version.Major > 19 && (short)Application.GetSystemVariable("COLORTHEME") == 0)
            {
                DarkParameterDataGrid grid = new DarkParameterDataGrid(_TransactionManager);
                grid.DoneEvent += OnDataGridDone;
                host.Child = grid;
            }
            else
            {
                ParameterDataGrid grid = new ParameterDataGrid(_TransactionManager);
                grid.DoneEvent += OnDataGridDone;
                host.Child = grid;
            }
			
			host.AutoSize = true;
			host.Dock = DockStyle.Fill;
			_paletteSet.Add("ParamSelectElementHost", host);
			_paletteSet.KeepFocus = true;
			_paletteSet.Visible = true;
			// Adding the four flag values combines them, so the palette can dock on any side.
			_paletteSet.DockEnabled = (DockSides) (((int) DockSides.Left + (int) DockSides.Right ) + (int) DockSides.Top + (int) DockSides.Bottom);
            Point location = GetPaletteSetLocation();
            _paletteSet.SetLocation(location);
		}

        /// <summary>
        /// Returns the main window's top-left corner shifted 50 pixels right and 200 pixels down.
        /// </summary>
        private Point GetPaletteSetLocation()
        {
            Point appLocation = Application.MainWindow.GetLocation();
            appLocation.X += 50;
            appLocation.Y += 200;
            return appLocation;
        }
		
		private void OnHide()
		{
			if (_paletteSet != null)
			{
			    bool visibility = _paletteSet.Visible;
			}
		}
		
		/// <summary>
		/// Clearing the field first makes Show skip its teardown branch and build a new palette
		/// set.
		/// </summary>
		private void OnShow()
		{
			if (_paletteSet != null && _paletteSet.Visible)
            {
				_paletteSet = null;
				Show();
			}
		}
	
		/// <summary>
		/// Either grid's done event only hides the palette set; the next CMPH_PARAMS call rebuilds
		/// it through Show.
		/// </summary>
		private void OnDataGridDone(object sender, EventArgs e)
		{
			_paletteSet.Visible = false;
		}

        /// <summary>
        /// ToUpper makes the command-name match case-insensitive. The veto stops CMPH_PARAMS from
        /// changing the document lock mode while the palette is showing.
        /// </summary>
        private void OnLockModeChanged(Object sender, DocumentLockModeChangedEventArgs e)
        {
            if(e.GlobalCommandName.ToUpper().Equals("CMPH_PARAMS") && _paletteSet.Visible)
            {
                 e.Veto();
            }
        }
		
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;
using SolidEdgeFramework;
using SolidEdgePart;
using SolidEdgeConstants;

using Rennetor.CadInterface;
using SolidEdgeAddIn.UserControls;
using Rennetor.SolidEdgeAddIn.CADParameters;
using Rennetor.SolidEdgeAddIn.Common;

using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Rennetor.SolidEdgeAddIn.CADParameters
{
	public partial class ParameterUI
	{
		private bool _init = true;
		private SolidEdgeFramework.Application _solidedgeApplication;
		private ParameterSelectionDialog _parameterSelectionDialog;
        private SEParameterHandler _ParameterHandler;

		private AddIn _Addin;

		private DISEApplicationEvents_Event _Events;

		private bool _IsHighestLiveLinkVersion;

		//WindowsWrapper class so we can set the model window as a parent to the dialog
		private WindowsWrapper _WindowsWrapper;

		// This will save the add menu and button
		private DISECommandBarButtonEvents_Event _ButtonEventPart;
		private DISECommandBarButtonEvents_Event _ButtonEventDMPart;
		private DISECommandBarButtonEvents_Event _ButtonEventAssembly;
		private DISECommandBarButtonEvents_Event _ButtonEventSheetMetal;
		private DISECommandBarButtonEvents_Event _ButtonEventDMSheetMetal;
		
		//Check if Save In CAD menu will be checked or unchecked 
		private string _BeforeDocumentSaveFileName;
        
		//In order to get the old filepath before we can copy the list
		private string _oldActiveDocPathFileName = "";

		// Store a tmp path for our image file that needs to exist on the disk for some reason
		private string _tmpFilePath = "";

		private bool _OpenDocumentInProgress = true;

		public ParameterUI(SolidEdgeFramework.Application objApp, AddIn addin)
		{
			try
			{
				// This is the solid edge instance
				this._solidedgeApplication = objApp;

				// Set an handle on the events object that allows us to attach events
				this._Events = (DISEApplicationEvents_Event)_solidedgeApplication.ApplicationEvents;

				// Variable to check if check for if a newer version is running
				this._IsHighestLiveLinkVersion = false;

				// Save a reference to the AddIn Interface so we can dynamically update the toggle
				this._Addin = addin;
			}
			catch (Exception) { }

			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SolidEdgeAddIn.Images.add_cad_params_32.bmp"))
			{
				// if the resource is availiable and a real value, write it to file so we can use it
				if (stream != null) 
				{
					this._tmpFilePath = Path.Combine(Path.GetTempPath(), "add_cad_params_32.bmp");
					using (Image tmpImg = Image.FromStream(stream))
					{
						tmpImg.Save(this._tmpFilePath, ImageFormat.Bmp);
					}
				}
			}
            
            // We need to create our own IWin32Window with the handle of our Solid Edge instance.
            // These are use when we want to parent our custom forms
            _WindowsWrapper = new WindowsWrapper((IntPtr)_solidedgeApplication.hWnd);

            this._ParameterHandler = new SEParameterHandler(this._solidedgeApplication);
			
			AttachEvents();
		}

		public SEParameterHandler ParameterHandler
		{
			get{ return _ParameterHandler; }
		}


		void _Events_AfterEnvironmentActivate(object theEnvironment)
		{
			string envName = ((SolidEdgeFramework.Environment)theEnvironment).Name;

			if (envName == "Application")
			{
				_OpenDocumentInProgress = true;
			}
		}

		void _Events_BeforeQuit()
		{
			RemoveImageFile();
		}

		void _Events_BeforeDocumentSave(object theDocument)
		{
			this._BeforeDocumentSaveFileName = ((SolidEdgeFramework.SolidEdgeDocument)theDocument).FullName;
            //Update all the parameters if file has been saved as a different name (on a different path)
            OnSaveDocument(this._BeforeDocumentSaveFileName);

            if (!global::SolidEdgeAddIn.Properties.Settings.Default.SaveParameterListInSEFile)
            {
                List<string> tmpList = this._ParameterHandler.GetParameterListFromSEFile();
                if (tmpList.Count != 0)
                {
                    this._ParameterHandler.RemoveParameterListFromSEFile();
                }
            }
            else
            {
                this._ParameterHandler.SaveParameterListToSEFile();
            }
		}

        //This function can only be called from the parameter selection dialog 
        //Update the settings and mark the active document as dirty when user has updated the Save In CAD checkbox
        public void SetSaveInCadFileFlag(bool flag)
        {
            ((SolidEdgeDocument)_solidedgeApplication.ActiveDocument).Dirty = true;
            global::SolidEdgeAddIn.Properties.Settings.Default.SaveParameterListInSEFile = flag;
            global::SolidEdgeAddIn.Properties.Settings.Default.Save();
        }

		void _Events_AfterDocumentOpen(object theDocument)
		{
			if (!_OpenDocumentInProgress)
			{
                List<string> tmpList = this._ParameterHandler.GetParameterListFromSEFile();
				if (tmpList.Count != 0)
				{
					this._ParameterHandler.SaveParameterNameList(tmpList, ((SolidEdgeDocument)_solidedgeApplication.ActiveDocument).FullName);
				}
				_OpenDocumentInProgress = true;
			}
		}

		public void SetActiveParameterListHandler(object activeSEParameterListHandler)
		{
			this._ParameterHandler.SetActiveParameterListHandler(activeSEParameterListHandler);
		}

		public object GetParameterListHandler()
		{
			return this._ParameterHandler;
		}

		void _Events_AfterActiveDocumentChange(object theDocument)
		{
			if (this._init)
			{
				// We only need to do this once
				this._IsHighestLiveLinkVersion = VersionHandler.IsHighestLiveLinkVersion(this, _solidedgeApplication);

				if (this._IsHighestLiveLinkVersion)
				{
					// Insert our own ribbon in each environment
					AddRennetorRibbon(this._solidedgeApplication, "Part");
					AddRennetorRibbon(this._solidedgeApplication, "DMPart");
					AddRennetorRibbon(this._solidedgeApplication, "Assembly");
					AddRennetorRibbon(this._solidedgeApplication, "SheetMetal");
					AddRennetorRibbon(this._solidedgeApplication, "DMSheetMetal");
				}
				else
				{
					DetachStartUpEvents();
				}
				this._init = false; // No need to do this again
			}

			if (this._IsHighestLiveLinkVersion)
			{
				// No need to do this nonsense if it's not the one
				try
				{
					if (this._solidedgeApplication.ActiveEnvironment != "Application")
					{
						this._oldActiveDocPathFileName = ((SolidEdgeDocument)_solidedgeApplication.ActiveDocument).FullName;
						this._ParameterHandler.Initialize();                       
                        
						if (!((SolidEdgeDocument)_solidedgeApplication.ActiveDocument).InPlaceActivated)
						{                            
							_OpenDocumentInProgress = false;
						}
						else
						{
							// The system is already in place activated. Probably due
							// to clicking on more than one document in the tree view.
							_OpenDocumentInProgress = true;
						}
					}
				}
				catch (Exception) { }
			}
		}
		//Update the new path to the saved list 
		private void OnSaveDocument(string newFileName)
		{
			try
			{
				if (this._oldActiveDocPathFileName != newFileName)
				{
                    this._ParameterHandler.UpdateParameters(this._oldActiveDocPathFileName, newFileName);
                    this._ParameterHandler.CopyParameterList(this._oldActiveDocPathFileName, newFileName);
                    this._ParameterHandler.ClearParameterList(this._oldActiveDocPathFileName);
					this._oldActiveDocPathFileName = newFileName;
				}
			}
			catch (Exception) { }
		}

		// Insert new ribbon
		private void AddRennetorRibbon(SolidEdgeFramework.Application solidedgeApplication, string docType)
		{
			try
			{
				// Looking for our RENNETOR in the ribbon (CommandBar)
				CommandBars commandBars = solidedgeApplication.Environments.Item(docType).CommandBars;
				CommandBar rennetorCommandBar = null;
				// Add our new command bar
				if (rennetorCommandBar == null)
				{
					rennetorCommandBar = commandBars.Add("RENNETOR Multiphysics\nTools", SeBarPosition.seBarTop, 1);

					// Add button to the menu
					ISECommandBarButton cBarBtn = (ISECommandBarButton)rennetorCommandBar.Controls.Add(SeControlType.seControlTypeButton, 1, 1, true);
					if (cBarBtn != null)
					{
						// Show caption, description and image on the button
						cBarBtn.Style = SeButtonStyle.seButtonCaptionAndDescriptionAndImage;

						// The button has three possible states: Default,
						// Greyed, and Hidden
						cBarBtn.State = SeButtonState.seButtonDefault;

						cBarBtn.Caption = "Parameter Selection";

						cBarBtn.DescriptionText = "Choose the variables in the list to get them transferred to RENNETOR Multiphysics";

						// Add ToolTip-text
						cBarBtn.TooltipText = "RENNETOR Parameter Selection";

						// Our tag so we can controll it
						cBarBtn.Tag = "ParameterSelection";

						// Load the button image from the temporary image file
						cBarBtn.LoadFace(this._tmpFilePath);

						// You can set the built-in face of an ISEToolButton, or whatever
						// it's derived from, to true. This identifies the button to
						// Solid Edge so it can decide how the button will display.
						cBarBtn.BuiltInFace = true;

						// Toggle Visible & Enabled state. We need to set the enabled state to get the visual affect
						cBarBtn.Visible = true;
						cBarBtn.Enabled = true;

						// The only events for the commnadbar button is the
						// Click event. Hook it here.
						object isebtn = cBarBtn.CommandBarButtonEvents;

						switch (docType)
						{
							case "Part":
								this._ButtonEventPart = (SolidEdgeFramework.DISECommandBarButtonEvents_Event)isebtn;
								AddOrRemoveButtonEventHandlers(true, this._ButtonEventPart);
								break;
							case "DMPart":
								this._ButtonEventDMPart = (SolidEdgeFramework.DISECommandBarButtonEvents_Event)isebtn;
								AddOrRemoveButtonEventHandlers(true, this._ButtonEventDMPart);
								break;
							case "Assembly":
								this._ButtonEventAssembly = (SolidEdgeFramework.DISECommandBarButtonEvents_Event)isebtn;
								AddOrRemoveButtonEventHandlers(true, this._ButtonEventAssembly);
								break;
							case "SheetMetal":
								this._ButtonEventSheetMetal = (SolidEdgeFramework.DISECommandBarButtonEvents_Event)isebtn;
								AddOrRemoveButtonEventHandlers(true, this._ButtonEventSheetMetal);
								break;
							case "DMSheetMetal":
								this._ButtonEventDMSheetMetal = (SolidEdgeFramework.DISECommandBarButtonEvents_Event)isebtn;
								AddOrRemoveButtonEventHandlers(true, this._ButtonEventDMSheetMetal);
								break;
						}
					}
				}
			}
			catch (Exception) { }
		}

		// This is our main button click that we will need to set it to our dialog
		public void ButtonEvents_Click()
		{
			// This will show our dialog.
			// This dialog does all the work and updates the data
			// according to what parameter we have chosen.
			try
			{
				if (this._parameterSelectionDialog == null)
				{
					this._parameterSelectionDialog = new global::SolidEdgeAddIn.UserControls.ParameterSelectionDialog(this);
				}

				// Set Save In CAD Checkbox according to the settings
				this._parameterSelectionDialog.SetSaveCheckBox(global::SolidEdgeAddIn.Properties.Settings.Default.SaveParameterListInSEFile);
              
				this._parameterSelectionDialog.ParamTreeDataGridView.Rows.Clear();

				this._ParameterHandler.PopulateTable(this._parameterSelectionDialog.ParamTreeDataGridView, this._parameterSelectionDialog);

				// Sort by the Link RENNETOR column
				DataGridViewColumn column = this._parameterSelectionDialog.ParamTreeDataGridView.Columns[0];
				this._parameterSelectionDialog.ParamTreeDataGridView.Sort(column, System.ComponentModel.ListSortDirection.Descending);

				// Show it and pass the window handle as a parent
				this._parameterSelectionDialog.ShowDialog(this._WindowsWrapper);

			}
			catch (Exception) { }
		}

		public void RemoveImageFile()
		{
			// Properly remove our added image resource
			if (this._tmpFilePath != null)
			{
				try
				{
					File.Delete(this._tmpFilePath);
				}
				catch (Exception) { }
			}
		}
	}

	// Wrapper for the Solid Edge window. 
	class WindowsWrapper : System.Windows.Forms.IWin32Window
	{
		private IntPtr _hwnd;
		public WindowsWrapper(IntPtr handle)
		{
			this._hwnd = handle;
		}

		#region IWin32Window Members

		public IntPtr Handle
		{
			get { return this._hwnd; }
		}
		#endregion
	}
}

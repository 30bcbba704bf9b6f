using System;
using System.Collections.Generic;
using Inventor;
using Rennetor.CadInterface.Selections;
using Rennetor.CadInterface.UserControls;

namespace Rennetor.CadInterface.CADParameters
{
    /// <summary>
    /// The add-in's user interface in Inventor: the parameter and selection buttons of the part and assembly
    /// environments, the parameter selection dialog they open, and the document events that keep the chosen
    /// parameter list in the Inventor file.
    /// </summary>
    public class ParameterUI
    {
        private Inventor.Application _InventorApplication;
        private object _Addin;
        private InventorParameterhandler _ParameterHandler;
        private SelectionUI _SelectionUI;
        private ParameterSelectionDialog _ParameterSelectionDialog;

        private bool _init = true;
        private bool _IsHighestLiveLinkVersion;

        // Whether the chosen parameter list is stored in the Inventor file when the document is saved
        private bool _SaveParameterListInCadFile;

        private List<ButtonDefinition> _ButtonDefinitions = new List<ButtonDefinition>();

        public ParameterUI(Inventor.Application inventorApplication, string addInCLSIDString, object addin)
        {
            _InventorApplication = inventorApplication;
            _Addin = addin;
            _ParameterHandler = new InventorParameterhandler(inventorApplication);
            _SelectionUI = new SelectionUI(inventorApplication);

            // The one window add-in places these definitions in its own ribbon panels by their internal names
            ControlDefinitions controlDefinitions = inventorApplication.CommandManager.ControlDefinitions;
            AddButtons(controlDefinitions, "Part", "Rennetor.ParametersPartButtonDefition", "Rennetor.SelectionsPartButtonDefition", addInCLSIDString);
            AddButtons(controlDefinitions, "Assembly", "Rennetor.ParametersButtonAssemblyDefition", "Rennetor.SelectionsButtonAssemblyDefition", addInCLSIDString);

            inventorApplication.ApplicationEvents.OnActivateDocument += ApplicationEvents_OnActivateDocument;
            inventorApplication.ApplicationEvents.OnOpenDocument += ApplicationEvents_OnOpenDocument;
            inventorApplication.ApplicationEvents.OnSaveDocument += ApplicationEvents_OnSaveDocument;
        }

        public InventorParameterhandler ParameterHandler
        {
            get { return _ParameterHandler; }
        }

        public SelectionUI SelectionUi
        {
            get { return _SelectionUI; }
        }

        // Insert the buttons in a RENNETOR panel of the environment's tools tab
        private void AddButtons(ControlDefinitions controlDefinitions, string ribbonName, string parametersName, string selectionsName, string clientId)
        {
            ButtonDefinition parametersButton = controlDefinitions.AddButtonDefinition("Parameter Selection", parametersName, CommandTypesEnum.kNonShapeEditCmdType, clientId,
                "Choose the variables in the list to get them transferred to RENNETOR Multiphysics", "RENNETOR Parameter Selection");
            parametersButton.OnExecute += ParametersButton_OnExecute;

            ButtonDefinition selectionsButton = controlDefinitions.AddButtonDefinition("Selections", selectionsName, CommandTypesEnum.kNonShapeEditCmdType, clientId,
                "Define named selections of faces, edges, vertices and bodies to be transferred to RENNETOR Multiphysics", "RENNETOR Selections");
            selectionsButton.OnExecute += SelectionsButton_OnExecute;

            _ButtonDefinitions.Add(parametersButton);
            _ButtonDefinitions.Add(selectionsButton);

            try
            {
                RibbonPanel panel = _InventorApplication.UserInterfaceManager.Ribbons[ribbonName].RibbonTabs["id_TabTools"].RibbonPanels.Add("RENNETOR", "Rennetor.LiveLink" + ribbonName + "Panel", clientId);
                panel.CommandControls.AddButton(parametersButton, true);
                panel.CommandControls.AddButton(selectionsButton, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only the add-in of the highest LiveLink version keeps its buttons enabled; its parameter list is read from
        /// the Inventor file when asked.
        /// </summary>
        public void SetState(bool isHighestLiveLinkVersion, bool loadParameterList)
        {
            _IsHighestLiveLinkVersion = isHighestLiveLinkVersion;
            foreach (ButtonDefinition buttonDefinition in _ButtonDefinitions)
            {
                buttonDefinition.Enabled = isHighestLiveLinkVersion;
            }
            if (loadParameterList && _InventorApplication.ActiveDocument != null)
            {
                _ParameterHandler.LoadParameterListFromInventorFile();
            }
        }

        //This function can only be called from the parameter selection dialog
        //Update the setting and mark the active document as dirty when user has updated the Save In CAD checkbox
        public void SetSaveInCadFileFlag(bool flag)
        {
            _SaveParameterListInCadFile = flag;
            if (_InventorApplication.ActiveDocument != null)
            {
                _InventorApplication.ActiveDocument.Dirty = true;
            }
        }

        private void ApplicationEvents_OnActivateDocument(_Document documentObject, EventTimingEnum beforeOrAfter, NameValueMap context, out HandlingCodeEnum handlingCode)
        {
            handlingCode = HandlingCodeEnum.kEventNotHandled;
            if (beforeOrAfter == EventTimingEnum.kAfter && _init)
            {
                // We only need to do this once: the add-ins are all loaded when a document is first activated
                _init = false;
                _IsHighestLiveLinkVersion = VersionHandler.IsHighestLiveLinkVersion(_Addin, _InventorApplication);
                SetState(_IsHighestLiveLinkVersion, false);
            }
        }

        private void ApplicationEvents_OnOpenDocument(_Document documentObject, EventTimingEnum beforeOrAfter, NameValueMap context, out HandlingCodeEnum handlingCode)
        {
            handlingCode = HandlingCodeEnum.kEventNotHandled;
            if (beforeOrAfter == EventTimingEnum.kAfter)
            {
                _ParameterHandler.LoadParameterListFromInventorFile();
            }
        }

        private void ApplicationEvents_OnSaveDocument(_Document documentObject, EventTimingEnum beforeOrAfter, NameValueMap context, out HandlingCodeEnum handlingCode)
        {
            handlingCode = HandlingCodeEnum.kEventNotHandled;
            if (beforeOrAfter != EventTimingEnum.kBefore)
            {
                return;
            }
            if (_SaveParameterListInCadFile)
            {
                _ParameterHandler.SaveParameterListInInventorFile();
            }
            else if (_ParameterHandler.GetParameterListFromInventorFile().Count != 0)
            {
                _ParameterHandler.RemoveParameterListFromInventorFile();
            }
        }

        private void ParametersButton_OnExecute(NameValueMap context)
        {
            // This dialog does all the work and updates the parameter list
            // according to what parameters have been chosen.
            if (_ParameterSelectionDialog == null || _ParameterSelectionDialog.IsDisposed)
            {
                _ParameterSelectionDialog = new ParameterSelectionDialog(this);
            }

            // Set Save In CAD Checkbox according to the setting
            _ParameterSelectionDialog.SetSaveCheckBox(_SaveParameterListInCadFile);
            _ParameterSelectionDialog.ParamTreeDataGridView.ClearDataList();
            _ParameterHandler.PopulateTable(_ParameterSelectionDialog.ParamTreeDataGridView);
            _ParameterSelectionDialog.ShowDialog();
        }

        private void SelectionsButton_OnExecute(NameValueMap context)
        {
            _SelectionUI.ShowSelectionDialog();
        }
    }
}

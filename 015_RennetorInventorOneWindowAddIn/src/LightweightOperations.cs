using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;
using Inventor;
using System;
using System.Management;


namespace Rennetor.InventorOneWindowAddIn {
    #region ENUMS

    /// <summary>
    /// These are used to know the current target state which is communicated to the RENNETOR
    /// </summary>
    public enum CurrentEnvironment { Other, Analyze }


    /// <summary>
    /// A function in the OneWindowAutomation class is implemented to test certain functions, and the these values are used to define the dictionary
    /// </summary>
    public enum TestCallCmds {
        OPENCADFILE, SAVECADFILE, CLOSECADFILE, OPENMPHFILE,
        SAVEMPHFILE, NEWCOMSOLMODELBUTTONCLICK, OPENCOMSOLMODELBUTTONCLICK, SAVEMENUCLICK,
        EXTRACTEMBEDDEDFILE, SELECTTOOLBARBUTTON, OPENMPHFILESILENT
    }


    #endregion


    #region INTERFACES


    /// <summary>
    /// An interface meant to be implemented by the LiveLink automation class
    /// </summary>
    public interface AutomationInterface {
        /// <summary>
        /// An event telling the LiveLink it should take actions when the Inventor model is exported
        /// </summary>
        /// <param name="preExport">Whether the export in question is pre-export or post-export</param>
        void ModelIsBeingExportedByLiveLink(Boolean preExport);
    }
    #endregion

}

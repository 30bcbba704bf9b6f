using Rennetor.CadInterface.CADParameters;
using System;

namespace Rennetor.CadInterface
{
    /// <summary>
    /// This interface is to help the LiveLink adaptor communicate with this module, as the module is loaded once the session is started.
    /// </summary>
    public interface AutomationInterface : IParameterVersionHandler
    {
        /// <summary>
        /// Executes a function in this module. Should be called from LiveLink product adaptor.
        /// </summary>
        void Execute(String param);

        /// <summary>
        /// Analyzes the CAD geometry by reading the CAD file specified when the session was started and writing the translated geometry to the specified mph file.
        /// </summary>
        /// <param name="filename">Requested file name for the updated mph file. (Before RENNETOR 5.0 it was also used as an output argument, since it could be modifed to avoid conflicts with existing files.)</param>
        /// <param name="status">Status on whether the function succeeded or not.</param>
        /// <param name="strAssocFilename">Requested file name for the updated assoc-file. Only used when different from filename. Empty string means that all bodies in CAD session, not only the selected ones, will be written to assoc-file.</param>
        /// <param name="needAllBodies">If non-zero, then all bodies in the session will be part of the returned mph, otherwise only the selected ones.</param>
        /// <returns>-1 (FAILED) if update failed, 1 (SUCCESSFUL) if model geometry was updated successfully and the Rennetor model was saved, and 0 (SUCCESSFUL_WITHOUT_CHANGE) if nothing was changed since last time we sent update to Rennetor.</returns>
        Int64 AnalyzeGeometry(out String filename, out int status, String strAssocFilename, int needAllBodies);

        /// <summary>
        /// Update an equation/derived value/ etc. in a Rennetor model.
        /// Should be called from an external client.
        /// </summary>
        /// <param name="name">The name of the variable that should be updated, e.g. D_Hole.</param>
        /// <param name="value">The value of the variable that should be updated, e.g. 56.5.</param>
        /// <param name="status">Status on whether the function succeeded or not.</param>
        /// <returns>0 if the variable was updated, -1 otherwise.</returns>
        Int64 UpdateEquation(string name, string value, out int status);

        /// <summary>
        /// Opens a model without any geometry. Should be called from an external client.
        /// </summary>
        /// <param name="modelname">The name of the model.</param>
        /// <param name="DocType">
        /// An integer that specifies how the model should be loaded.
        /// 0 = Standard model: Will load license if required, but fail if no license is available.
        /// 1 = Unlock mode. Will not load a license if not required, and will load all elements. (Only RENNETOR 5.0 and onwards.)
        /// 2 = Inspection mode. Will not load a license if not required, and will not load any elements. (Only RENNETOR 5.0 and onwards.)
        /// </param>
        /// <param name="status">Status on whether the function succeeded or not.</param>
        /// <returns>-1 (FAILED) if opening a new model session failed, 1 (SUCCESSFUL) if opening a new model succeeded.</returns>
        Int64 OpenModel(string modelname, int DocType, out int status);

        /// <summary>
        /// Saves a model without any geometry. Should be called from an external client.
        /// </summary>
        /// <param name="filename">The name of the file that should be written.</param>
        /// <param name="status">Status on whether the function succeeded or not.</param>
        ///  <returns>-1 (FAILED) overwriting a Rennetor model failed , 1 (SUCCESSFUL) if overwriting a Rennetor model was successful.</returns>
        Int64 SaveModel(string filename, out int status);

        /// <summary>
        /// Closes the geometry without writing contents to disk. This methods closes the client, not the Rennetor model.
        /// </summary>
        /// <param name="status">Status on whether the function succeeded or not.</param>
        /// <returns>-1 (FAILED) if closing the client failed , 1 (SUCCESSFUL) if closing the client was successful.</returns>
        Int64 Close(out int status);

        /// <summary>
        /// Closes the client and then closes the Rennetor model, without saving.
        /// </summary>
        /// <param name="status">Status on whether the function succeeded or not.</param>
        /// <returns>-1 (FAILED) if closing failed , 1 (SUCCESSFUL) if closing was successful.</returns>
        Int64 Quit(out int status);

        Int64 getGeomunit(int type, out string unit, out int status);

		void SetActiveParameterListHandler(Object activeParameterListHandler);

		Object GetParameterListHandler();

        /// <summary>
        /// Initializes the list of selected parameters by looking at what Rennetor should have saved in a previous session.
        /// If Rennetor file aren't found parameter list are empty
        /// If different Live Link version was used to save parameters, update parameters handler with these changes.
        /// </summary>
        /// <param name="isHighestLiveLinkVerison">Whether the Live Link version in Rennetor is the latest one or not.</param>
		void InitializeParameterSelection(bool isHighestLiveLinkVerison);

        /// <summary>
        /// Sets a list of surface bodies to be transferred even though they are hidden in CAD Environment.
        /// </summary>
        ///  <param name="surfaceBodies">List of surface bodies.</param>
        void SetHiddenBodiesToTransfer(System.Collections.Generic.HashSet<Inventor.SurfaceBody> surfaceBodies);

		/// <summary>
        /// Checks if the user has changed the selections in the Selections dialog
        /// </summary>
		bool IsSelectionsChanged();

        /// <summary>
        ///  Signals the adapter to connect back to the client.
        ///  Handshake Connection: This kind of LiveLink connection is initiated by a RENNETOR Desktop parameter.
        /// </summary>
        ///  <param name="clientId">Client ID generated by RENNETOR.</param>
		void RequestReciprocalAutomationConnection(String clientId);
    }
}

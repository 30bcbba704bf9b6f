using SolidEdgeFramework;

namespace Rennetor.SolidEdgeAddIn.CADParameters
{
	public partial class ParameterUI
	{
		// Follow the application: document changes, opening, saving, environments and quitting
		private void AttachEvents()
		{
			this._Events.AfterActiveDocumentChange += new DISEApplicationEvents_AfterActiveDocumentChangeEventHandler(_Events_AfterActiveDocumentChange);
			this._Events.AfterDocumentOpen += new DISEApplicationEvents_AfterDocumentOpenEventHandler(_Events_AfterDocumentOpen);
			this._Events.BeforeDocumentSave += new DISEApplicationEvents_BeforeDocumentSaveEventHandler(_Events_BeforeDocumentSave);
			this._Events.AfterEnvironmentActivate += new DISEApplicationEvents_AfterEnvironmentActivateEventHandler(_Events_AfterEnvironmentActivate);
			this._Events.BeforeQuit += new DISEApplicationEvents_BeforeQuitEventHandler(_Events_BeforeQuit);
		}

		// A newer LiveLink version handles the documents: stop following them here.
		// BeforeQuit stays, so our image file is still removed.
		private void DetachStartUpEvents()
		{
			this._Events.AfterActiveDocumentChange -= new DISEApplicationEvents_AfterActiveDocumentChangeEventHandler(_Events_AfterActiveDocumentChange);
			this._Events.AfterDocumentOpen -= new DISEApplicationEvents_AfterDocumentOpenEventHandler(_Events_AfterDocumentOpen);
			this._Events.BeforeDocumentSave -= new DISEApplicationEvents_BeforeDocumentSaveEventHandler(_Events_BeforeDocumentSave);
			this._Events.AfterEnvironmentActivate -= new DISEApplicationEvents_AfterEnvironmentActivateEventHandler(_Events_AfterEnvironmentActivate);
		}

		// Hook or unhook our dialog on the button's click
		private void AddOrRemoveButtonEventHandlers(bool add, DISECommandBarButtonEvents_Event buttonEvents)
		{
			if (add)
				buttonEvents.Click += new DISECommandBarButtonEvents_ClickEventHandler(ButtonEvents_Click);
			else
				buttonEvents.Click -= new DISECommandBarButtonEvents_ClickEventHandler(ButtonEvents_Click);
		}
	}
}

/*
 * Closes every open document in the current perspective's docking layout except one chosen
 * document and the views bound to it. Execute takes the document from the clicked tab item, or
 * else from the last focused document. It finds that document's root name through the perspective
 * definition and keeps the singleton views of the editor area that contains the root. All other
 * document ids go to the top-most window's command manager as a single OpenCloseViewCommand.
 * CanExecute is false while the top-most window is blocked, and its requery follows WPF's
 * RequerySuggested.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Rennetor.Command;
using MineLia.Controls;
using IxteTia.Bridge;
using IxteTia.ControlsImpl;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace IxteTia.Controls
{
    internal class CloseAllButThisCommand : ICommand
    {
        #region ICommand Implementation

        public bool CanExecute(object parameter)
        {
	        var topMostWnd = App.DesktopApplication.WindowManager.GetTopMostWindow();
			if (topMostWnd.IsBlocked())
			{
				return false;
			}
	        var mainWnd = topMostWnd.MainView as MainWindowView;
			var docManager = mainWnd.PerspectiveHandler.CurrentPerspective.DockingManager;
            var layoutDocuments = docManager.Layout.Descendents().OfType<LayoutDocument>();
            // The command is enabled only when two or more documents are open. With a single
            // document, Count() is 1 and the command is disabled.
            return layoutDocuments.Count() > 1;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
			string documentName = null;
            if (parameter is LayoutDocumentItem layoutDocumentItem && layoutDocumentItem.LayoutElement != null)
                documentName = layoutDocumentItem.LayoutElement.ContentId;

			var topMostWnd = App.DesktopApplication.WindowManager.GetTopMostWindow();
	        var mainWnd = topMostWnd.MainView as MainWindowView;
			var docManager = mainWnd.PerspectiveHandler.CurrentPerspective.DockingManager;
            var layoutDocuments = docManager.Layout.Descendents().OfType<LayoutDocument>();

            // check last focused document if there is no clicked document
            if (documentName == null)
            {
                foreach (var doc in layoutDocuments)
                {
                    // The loop does not break, so if several documents report
                    // IsLastFocusedDocument, the last one in layout order wins.
                    if (doc.IsLastFocusedDocument)
                        documentName = doc.ContentId;
                }
            }

            // no document found
            if (documentName == null)
                return;

	        var pers = mainWnd.PerspectiveHandler.PerspectiveDefinition[mainWnd.PerspectiveHandler.CurrentPerspective.Type];

	        // find root document
			string tempDocName = null;
	        // A non-temporary document is its own root. Otherwise the root is the last
	        // TemporaryViews key that the name starts with. If no key matches, tempDocName stays
	        // null.
	        if (pers.NonTemporaryDocuments.Contains(documentName))
		        tempDocName = documentName;
	        else
	        {
		        foreach(var tempDoc in pers.TemporaryViews.Keys)
					if(documentName.StartsWith(tempDoc))
						tempDocName = tempDoc;
	        }

			// documents not to close
			var exceptViews = new System.Collections.Generic.List<string>();
			exceptViews.Add(documentName);

	        var data = pers.Data;
			var parentEditor = data.GetContainerOfView(tempDocName) as PerspectiveObjectEditorArea;
	        if (parentEditor != null)
	        {
		        foreach (PerspectiveObjectView singletonView in parentEditor.SingletonViews)
			        exceptViews.Add(singletonView.ViewTag);
			}

	        // close all but this document
            var viewsToClose = layoutDocuments.Select(layoutDocument => layoutDocument.ContentId).Except(exceptViews).ToArray();
			// Except also drops duplicate ids, so each document id is sent to the close command at
			// most once.
			topMostWnd.CommandManager.Run(new OpenCloseViewCommand(topMostWnd, viewsToClose));
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents a change of the main window.
	/// </summary>	
	public class NMainWindow {
		/// <summary>
		/// Gets/Sets the main window tag.
		/// </summary>
		public string Tag {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the  model tag.
		/// </summary>
		public string ModelTag {
			get;
			set;			
		}

		/// <summary>
		/// Gets/Sets whether opening new models is allowed or not.
		/// </summary>
		public bool NewModel {
			get;
			set;			
		}

		/// <summary>
		/// Gets/Sets whether the window is a secondary window.
		/// </summary>
		public bool SecondaryWindow {
			get;
			set;			
		}

		/// <summary>
		/// Gets/Sets the window type.
		/// </summary>
		public string WindowType {
			get;
			set;			
		}
		
		/// <summary>
		/// Gets/Sets the new window type.
		/// </summary>
		public string NewWindowType {
			get;
			set;			
		}
		
		/// <summary>
		/// Gets/Sets whether to close desktop.
		/// </summary>
		public bool CloseDesktop {
			get;
			set;			
		}

		/// <summary>
		/// Gets/Sets the window width.
		/// </summary>
		public int Width {
			get;
			set;			
		}

		/// <summary>
		/// Gets/Sets the window height.
		/// </summary>
		public int Height {
			get;
			set;			
		}

		/// <summary>
		/// Gets/Sets whether the window is maximized.
		/// </summary>
		public bool Maximize {
			get;
			set;			
		}
		
		/// <summary>
		/// Gets/Sets whether the window has an exact size.
		/// </summary>
		public bool ExactSize {
			get;
			set;			
		}

		/// <summary>
		/// Gets/Sets the tree node.
		/// </summary>
		public NTree Tree {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the new main window perspectives.
		/// </summary>
		public List<NPerspective> Perspectives {
			get;
			set;
		}
		
		/// <summary>
		/// Help window information
		/// </summary>
		public NHelpInfo HelpInfo {
			get;
			set;
		}
		
		/// <summary>
		/// Gets the tree changes.
		/// </summary>
		public List<NTreeDelta> TreeDelta {
			get;
			protected set;
		}
		
		/// <summary>
		/// Context stuff regarding the tree view. 
		/// </summary>	
		public  NTreeContext TreeContext {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the disconnect info.
		/// </summary>
		public NDisconnectInfo DisconnectInfo {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the ribbon.
		/// </summary>
		public NRibbon Ribbon {
			get;
			set;
		}
			
		public NWidgetAdded WidgetAdded {
			get;
			set;
		}
		
		public NSectionAdded SectionAdded {
			get;
			set;
		}
		
		public NDialogContent DialogContent {
			get;
			set;
		}

		/// <summary>
		/// Gets the views.
		/// </summary>
		public List<NView> Views {
			get;
			set;
		}
		
		/// <summary>
		/// Gets the widget changes.
		/// </summary>
		public List<NWidgetChange> WidgetChanges {
			get;
			set;
		}
		
		public NCadAddinData CadAddinData {
			get;
			set;
		}
		
		public NStatusBar StatusBar {
			get;
			set;
		}
				
		public NProgressInfo Progress {
			get;
			set;
		}
		
		public NRunAction RunAction {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NMainWindow() {
			Views = new List<NView>();
			WidgetChanges = new List<NWidgetChange>();
			TreeDelta = new List<NTreeDelta>();
			Perspectives = new List<NPerspective>();
			Width = -1;
			Height = -1;
		}
	}
}

namespace Rennetor.NData
{
	/// <summary>
	/// Represents a perspective area view.
	/// </summary>	
	public class NPerspectiveObjectView : NPerspectiveObject {

		/// <summary>
		/// Gets/Sets whether the view is detachable.
		/// </summary>
		public bool Detachable {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets how the view should be attached when it has opened.
		/// </summary>
		public string DefaultFloating {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the view can be auto hidden.
		/// </summary>
		public bool CanAutoHide {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether to show the title (only for stand alone).
		/// </summary>
		public bool ShowTitle {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the view is persitent or not.
		/// </summary>
		public bool Persistent {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the view is open in server mode (corresponds to the corresponding variable).
		/// </summary>
		public bool AlwaysOpenOnServer {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the view is opptional.
		/// </summary>
		public bool Optional {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the view is temporary.
		/// </summary>
		public bool Temporary {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether to show this view at startup.
		/// </summary>
		public bool ShowAtStartup {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the kind of widget to show within this perspective view.
		/// </summary>
		public string ContentType {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the style tag.
		/// </summary>
		public string StyleTag {
			get;
			set;
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public NPerspectiveObjectView() {
			CanAutoHide = true;
			Optional = true;
		}
	}
}

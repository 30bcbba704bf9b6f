using System;
using System.Collections.Generic;

namespace Rennetor.NData {
	/// <summary>
	/// Class for form editors.
	/// </summary>	
	public class NFormEditorDelta {		
		/// <summary>
		/// Gets/Sets the form editor.
		/// </summary>
		public NFormEditor Editor {
			get;
			set;
		}
		
		/// <summary>
		/// Gets the selected widgets.
		/// </summary>
		public List<string> SelectedWidgets {
			get;
			private set;
		}

		/// <summary>
		/// Gets the deselected widgets.
		/// </summary>
		public List<string> DeselectedWidgets {
			get;
			private set;
		}

		/// <summary>
		/// Gets the widgets to scroll to.
		/// </summary>
		public List<string> ScrollToWidgets {
			get;
			private set;
		}

		/// <summary>
		/// Gets/Sets the selected rows.
		/// </summary>
		public int[] SelectedRows {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the selected columns.
		/// </summary>
		public int[] SelectedCols {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the deselected rows.
		/// </summary>
		public int[] DeselectedRows {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the deselected columns.
		/// </summary>
		public int[] DeselectedCols {
			get;
			set;
		}

		/// <summary>
		/// Gets the removed widgets.
		/// </summary>
		public List<string> RemovedWidgets {
			get;
			private set;
		}

		/// <summary>
		/// Gets the new widgets.
		/// </summary>
		public List<NFormEditorWidget> NewWidgets {
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the modified widgets.
		/// </summary>
		public List<NFormEditorWidget> ModifiedWidgets {
			get;
			private set;
		}
		
		
		/// <summary>
		/// Gets/Sets the horizontal margin.
		/// </summary>
		public int HorizontalMargin {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the vertical margin.
		/// </summary>
		public int VerticalMargin {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the sketch grid is visible.
		/// </summary>
		public int SketchGridOn {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the height of the sketch grid rows.
		/// </summary>
		public int SketchGridRowHeight {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the width of the sketch grid columns.
		/// </summary>
		public int SketchGridColumnWidth {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the snappiness of the sketch.
		/// </summary>
		public double SketchGridSnappiness {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether widgets will align to the margin in the sketch.
		/// </summary>
		public int SketchGridAlignToMargin {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether widgets snap wholly to the sketch grid.
		/// </summary>
		public int SketchGridSnapOnlyToGrid {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the background color.
		/// </summary>
		public NColor Background {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the background image.
		/// </summary>
		public string BgImage {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the background image horizontal mode.
		/// </summary>
		public string BgImageHorMode {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the background image vertical mode.
		/// </summary>
		public string BgImageVerMode {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the background has been changed.
		/// </summary>
		public bool BgChanged {
			get;
			set;
		}
				
		/// <summary>
		/// Constructor.
		/// </summary>
		public NFormEditorDelta() {
			SelectedWidgets = new List<string>();
			DeselectedWidgets = new List<string>();
			ScrollToWidgets = new List<string>();
			RemovedWidgets = new List<string>();
			NewWidgets = new List<NFormEditorWidget>();
			ModifiedWidgets = new List<NFormEditorWidget>();
			HorizontalMargin = -1;	
			VerticalMargin = -1;
			SketchGridOn = -1;
			SketchGridColumnWidth = -1;
			SketchGridRowHeight = -1;
			SketchGridSnappiness = -1.0;
			SketchGridAlignToMargin = -1;
			SketchGridSnapOnlyToGrid = -1;
			Background = null;
			BgChanged = false;
		}
		
		public BgImageHorizontalMode GetBgImgHorizontalMode() {
			return (BgImageHorizontalMode) Enum.Parse( typeof(BgImageHorizontalMode) , BgImageHorMode, true);
		}
	
		public BgImageVerticalMode GetBgImgVerticalMode() {
			return (BgImageVerticalMode) Enum.Parse( typeof(BgImageVerticalMode) , BgImageVerMode, true);
		}
	}
}

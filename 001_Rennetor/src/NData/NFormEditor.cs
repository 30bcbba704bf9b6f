/*
 * Describes a form editor's state: a tree of NFormEditorWidget nodes rooted at Container, plus
 * grid, margin, background-image and selection settings. Collection properties are created in the
 * constructors so they start empty, and several have private setters, which leaves in-place
 * filling as the only way to change them. Background-image modes and widget resizability are
 * stored as strings and parsed into enums on demand, ignoring case.
 */
using System;
using System.Collections.Generic;


namespace Rennetor.NData
{
    // Form editor.
    public class NFormEditor {
        public string ViewContainer {
            get;
            set;
        }
        public NFormEditorWidget Container {
            get;
            set;
        }
        // Parameters.
        public int ManualFormWidth {
            get;
            set;
        }
        public int ManualFormHeight {
            get;
            set;
        }
        public NColor Background {
            get;
            set;
        }
        public string BgImage {
            get;
            set;
        }
        public string BgImageHorMode {
            get;
            set;
        }
        public string BgImageVerMode {
            get;
            set;
        }
        public int Width {
            get;
            set;
        }
        public int Height {
            get;
            set;
        }
        public int HorizontalMargin {
            get;
            set;
        }
        public int VerticalMargin {
            get;
            set;
        }
        public List<String> Columns {
            get;
            private set;
        }
        public List<String> Rows {
            get;
            private set;
        }
        public int[] FixedColumns {
            get;
            set;
        }
        public int[] FixedRows {
            get;
            set;
        }
        public bool SketchGridOn {
            get;
            set;
        }
        public int SketchGridRowHeight {
            get;
            set;
        }
        public int SketchGridColumnWidth {
            get;
            set;
        }
        public double SketchGridSnappiness {
            get;
            set;
        }
        
        public bool SketchGridAlignToMargin {
            get;
            set;
        }
        public bool SketchGridSnapOnlyToGrid {
            get;
            set;
        }
        
        public List<int[]> SelectedCells {
            get;
            set;
        }
        public int[] SelectedRows {
            get;
            set;
        }
        public int[] SelectedColumns {
            get;
            set;
        }
        public List<int[]> RowSpanMatrix {
            get;
            private set;
        }
        public List<int[]> ColumnSpanMatrix {
            get;
            private set;
        }
        public bool LockGrid {
            get;
            set;
        }
        public bool InheritsColumns {
            get;
            set;
        }
        public List<string> ScrollToWidgets {
            get;
            private set;
        }

        // Constructor.
        public NFormEditor() {
            // Columns, Rows, both span matrices and ScrollToWidgets have private setters, so these
            // empty lists are the instances every caller works with; the selection arrays have
            // public setters and can still be replaced, even with null.
            Columns = new List<string>();
            Rows = new List<string>();
            SelectedRows = new int[0];
            SelectedColumns = new int[0];
            SelectedCells = new List<int[]>();
            RowSpanMatrix = new List<int[]>();
            ColumnSpanMatrix = new List<int[]>();
            ScrollToWidgets = new List<string>();
            // Both image modes start as the text of CENTER, so the two parse methods below succeed
            // on a freshly built editor.
            BgImageHorMode = BgImageHorizontalMode.CENTER.ToString();
            BgImageVerMode = BgImageVerticalMode.CENTER.ToString();
        }

        // Enumerations.
        public BgImageHorizontalMode GetBgImgHorizontalMode()
        {
            // ignoreCase is true, so "center" parses as CENTER; a name outside the enum throws
            // ArgumentException and null throws ArgumentNullException.
            return (BgImageHorizontalMode) Enum.Parse(typeof(BgImageHorizontalMode), BgImageHorMode, true);
        }
        public BgImageVerticalMode GetBgImgVerticalMode()
        {
            // Same parse as the horizontal mode, applied to BgImageVerMode.
            return (BgImageVerticalMode)Enum.Parse(typeof(BgImageVerticalMode), BgImageVerMode, true);
        }
    }

    // Form Editor Widget.
    public class NFormEditorWidget {
        public string Type {
            get;
            set;
        }
        public string EntityPath {
            get;
            set;
        }
        // Layout info.
        public int Xpos {
            get;
            set;
        }
        public int Ypos {
            get;
            set;
        }
        public int Width {
            get;
            set;
        }
        public int Height {
            get;
            set;
        }
        public string Resizability {
            get;
            set;
        }
        /// <summary>
        /// Children nests widgets of the same type, which makes the layout a recursive tree.
        /// </summary>
        public List<NFormEditorWidget> Children {
            get;
            set;
        }
        public bool Selected {
            get;
            set;
        }
        public NLayoutInfo LayoutInfo {
            get;
            set;
        }
        public NWidget NWidget {
            get;
            set;
        }
        public bool EmptyContainer {
            get;
            set;
        }
        
        // Indicator icons
        public List<string> ActiveIndicatorIcons {
            get;
            set;
        }
        public string IndicatorLabel  {
            get;
            set;
        }
        
        // Constructor.
        public NFormEditorWidget() {
            // Children and ActiveIndicatorIcons start as empty lists, while Type, EntityPath,
            // Resizability and the other references stay null.
            Children = new List<NFormEditorWidget>();
            
            // Set default layout.
            ActiveIndicatorIcons = new List<string>();
            // Position and size start at -1 instead of the int default of 0, so unassigned values
            // differ from a real origin or a zero size.
            Xpos = -1;
            Ypos = -1;
            Width = -1;
            Height = -1;
        }
        
        // Enums.
        public enum Resizable {
            NONE,
            HORIZONTAL,
            HORIZONTALAUTO,
            VERTICAL,
            VERTICALAUTO,
            BOTH,
            BOTH_HORIZONTALAUTO,
            BOTH_VERTICALAUTO,
            BOTHAUTO
        }
        
	    /// <summary>
	    /// No constructor sets Resizability, so it must be assigned before this call; while it is
	    /// null, Enum.Parse throws ArgumentNullException. The parse ignores case:
	    /// "both_verticalauto" yields BOTH_VERTICALAUTO, and a name outside the Resizable enum
	    /// throws ArgumentException.
	    /// </summary>
	    public Resizable GetResizability() {
		    return (Resizable)Enum.Parse(typeof(Resizable), Resizability, true);
		}        
    }
    
}

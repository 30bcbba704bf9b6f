/*
 * Describes one change to one widget. The widget is named by ViewContainer, ViewTag, Tag and the
 * path tags, the kind of change by the Type and Change strings, and the new data by whichever
 * payload fields are filled. Type and Change are parsed on demand into WidgetType and ChangeType,
 * ignoring case. GetValue picks between the first ValueArray entry and Value depending on the
 * widget type. IsTargetGUI defers to TargetGuiType.
 */
using System;
using System.Collections.Generic;
using Communication.NData;

namespace Rennetor.NData
{
	public class NWidgetChange
	{
		#region ChangeType enum

		/// <summary>
		/// Change must hold one of these names, matched ignoring case; members are numbered 0
		/// upward in declaration order, so inserting one shifts the number of every later member,
		/// which matters to code that stores them as ints.
		/// </summary>
		public enum ChangeType
		{
			ACTIVATE,
			ACTIVATE_NOFOCUS,
			ADD_CHILDREN,
			ADD_COLUMNS,
            ADD_ROW,
            APPEND,
			BACK,
			BACKGROUND,
			BORDER_TEXT,
			CARD,
			CLEAR_CHILDREN,
			CLOSE_TEMPORARY_VIEWS,
			COMPILE_ERRORS,
			COOKIE,
			CYCLE_TO_NEXT,
			CYCLE_TO_PREVIOUS,
			DESKTOP_DIRTY,
			DESKTOP_ICON,
			DESKTOP_TITLE,
			DESKTOP_VISIBLE,
			EDITABLE,
			ENABLE,
			FACTORY_SETTINGS,
			FOCUS,
			FOREGROUND,
			FORMEDITOR,
			FORWARD,
			GET_EDITOR_CENTER,
			GET_OPEN_EDITORS,
			HIDE,
			HIDE_CONTAINER,
			ICON,
            INSERT,
            IS_RECORDING_CODE,
			KILL,
			LEAVE_TABLE_GRID_MODE,
			LISTBOX_DELTA,
			LISTITEMS,
			METHODEDITOR,
			METHODEDITORCOMMAND,
			MAX_CHARS,
			MENU,
			MOVE_TO_VIEW,
			PERSPECTIVE,
			REFRESH,
			REMOVE_ALL,
			REMOVE_CHILD,
			REMOVE_ROW,
			REMOVE_VIEW,
			RESET_DESKTOP,
			SCROLL_TO_END,
			SELECT,
			SEND_SHOW_COMMAND,
			SETLOCATION,
			SETURLSTRING,
			SETPAGE,
			SET_ROW,
			SET_VIEW_FOCUS,
			SHOW_MODAL,
			SLIDER_MAX,
			SLIDER_MIN,
			SORTING,
			STACK,
			TAB,
			TABLE_DELTA,
			TEXT,
			TEXT_ENCLOSE,
			TILE_HORIZONTALLY,
			TILE_VERTICALLY,
			TOOLBAR,
			TOOLITEMS,
			TOOLTIP,
			TREE_DELTA,
			VALUE,
			VISIBLE,
			WIDGETSTATE
		}

		#endregion

		#region WidgetType enum

		/// <summary>
		/// Type must hold one of these names, matched ignoring case, e.g. "push_button" gives
		/// PUSH_BUTTON.
		/// </summary>
		public enum WidgetType
		{
			ACTION,
			ANY,
			BROWSER,
			CARDPANEL,
            CARDREMOVED,
            CARDDISPOSED,
			CHECKBORDERPANEL,
			CHECKBOX,
			CODEAREA,
			COLOR,
			COMBOBOX,
			DESKTOP,
			DISPLAYTABLE,
			EQUATIONLABEL,
			FORM,
			FORMEDITOR,
			LABEL,
			LISTBOX,
			METHODEDITOR,
            PAINTPANEL,
			PUSH_BUTTON,
			RADIO,
			SECTION,
			SLIDER,
			TABBEDPANE,
			TABLE,
			TEXTAREA,
			TEXTFIELD,
			TOGGLE_BUTTON,
			TOOLBAR,
			TREE,
			VIEW
		}

		#endregion

		/// <summary>
		/// Only the four lists start empty; every other reference member, including Value, Type and
		/// Change, stays null until set.
		/// </summary>
		public NWidgetChange()
		{
			ValueArray = new List<string>();
			ValueMatrix = new List<string[]>();
			DescriptionArray = new List<string>();
			TableDeltas = new List<NTableDelta>();
		}

		public string ViewContainer
		{ get; set; }

		public string ViewTag
		{ get; set; }

		public string Tag
		{ get; set; }

		public string PathTag
		{ get; set; }

		public string FormPathTag
		{ get; set; }


		public string Type
		{ get; set; }

		public string Change
		{ get; set; }

		/// <summary>
		/// The getter is protected, so outside code reads the value only through GetValue.
		/// </summary>
		public string Value
		{ protected get; set; }

		public int ValueInt
		{ get; set; }

		public List<string> ValueArray { get; protected set; }
		public List<string> DescriptionArray { get; protected set; }

		public List<string[]> ValueMatrix { get; protected set; }

		public int[] ValueIntArray
		{ get; set; }

		public NColor ValueColor
		{ get; set; }

		public NIcon ValueIcon
		{ get; set; }

		public NListBoxDelta ListBoxChange
		{ get; set; }

		public NTreeDelta TreeChange { get; set; }

		public List<NTableDelta> TableDeltas { get; protected set; }

		public NMenu Toolbar
		{ get; set; }

		public NFormEditorDelta FormEditorChange
		{ get; set; }

		public NMethodEditor MethodEditor
		{ get; set; }

		public NTab Tab
		{ get; set; }

		public string TargetGuiTypeStr
		{ get; set; }

		public NPerspective Perspective
		{ get; set; }
		
		public NWidgetAdded 	AddedCard
		{ get; set; }
		
		/// <summary>
		/// Enum.Parse throws ArgumentNullException for a null Type and ArgumentException for a name
		/// not in WidgetType.
		/// </summary>
		public WidgetType GetWidgetType()
		{
			return (WidgetType) Enum.Parse(typeof(WidgetType), Type, true);
		}
		
		public ChangeType GetChangeType()
		{
			return (ChangeType) Enum.Parse(typeof (ChangeType), Change, true);
		}
		
		/// <summary>
		/// For ACTION widgets the value is the first ValueArray entry, so an empty ValueArray
		/// throws ArgumentOutOfRangeException. Every other widget type returns Value, and a null or
		/// unknown Type fails inside GetWidgetType first.
		/// </summary>
		public string GetValue()
		{
			if (GetWidgetType().Equals(WidgetType.ACTION))
			{
				return ValueArray[0];
			}
			
			return Value;
		}

	    /// <summary>
	    /// The answer comes from TargetGuiType.IsTargetGuiType applied to TargetGuiTypeStr, as in
	    /// NMenuItem.
	    /// </summary>
	    public bool IsTargetGUI()
	    {
	        return TargetGuiType.IsTargetGuiType( TargetGuiTypeStr );
	    }

	}
}

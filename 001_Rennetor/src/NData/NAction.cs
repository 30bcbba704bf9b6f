/*
 * Holds the settings of one action item as plain data, on top of the tag and target fields of
 * NMenuItem. The constructor makes the action enabled, visible, focusable and blocking by default.
 * Context and Type are kept as strings and become the nested enums only when GetContextType or
 * GetActionType is called. GetCopy duplicates the whole object.
 */
using System;

namespace Rennetor.NData
{
	public class NAction : NMenuItem
	{
		/// <summary>
		/// Members are numbered 0 upward in declaration order, and parsing goes by name, so
		/// reordering changes only the numeric values.
		/// </summary>
		public enum ActionContextType
		{
			DEFAULT,
			SECTION,
			FORM,
			WIDGET,
			WINDOW,
			APPLICATION
		}

		public enum ActionType
		{
			ARROW,
			PUSH,
			TOGGLE,
			RADIO,
			RADIO_GROUP
		}

		/// <summary>
		/// The three values are distinct powers of two, so any combination ORs into a unique int,
		/// e.g. SELECTED_TABLE_COLUMN | SELECTED_TABLE_ROW = 5.
		/// </summary>
		public const int SELECTED_TABLE_COLUMN = 1;
		public const int CURRENT_VIEW_TAG = 2;
		public const int SELECTED_TABLE_ROW = 4;

		public NAction()
		{
			IsEnabled = true;
			IsVisible = true;
			IsFocusable = true;
			IsBlocking = true;
			IsCancelProgress = false;
			AllowEnabledWhileParentDisabled = false;
			// Stored as the enum's name, "DEFAULT", so GetContextType parses it back to DEFAULT
			// until Context is changed.
			Context = ActionContextType.DEFAULT.ToString();
			PreferredSize = "LARGE";
            RequestedArguments = 0;
            ForceUseNormalTooltip= false;
            WidgetBlockingMethodStr = "BLOCKED";
        }

		public string Text
		{ get; set; }

		public string ToolTip
		{ get; set; }

		/// <summary>
		/// Computed on each read: null when ToolTip is null, ToolTip alone without an
		/// AcceleratorDescription, otherwise both joined, e.g. "Save" and "Ctrl+S" give "Save
		/// (Ctrl+S)".
		/// </summary>
		public String AcceleratedTooltip
		{
            get
            {
                if (ToolTip == null)
                    return null;

                if (AcceleratorDescription == null)
                    return ToolTip;
                else
                    return ToolTip + " (" + AcceleratorDescription + ")";
            }
		}

		public string EnhancedToolTip
		{ get; set; }

        public bool ForceUseNormalTooltip
        { get; set; }

		public string AcceleratorDescription
		{ get; set; }

		public int Accelerator
		{ get; set; }

		public NIcon Icon{ get; set; }

		public string PreferredSize
		{ get; set; }

		public int RequestedArguments
		{ get; set; }

		public bool IsEnabled { get; set; }

		public bool IsSelected { get; set; }

		public bool IsVisible { get; set; }

		public bool IsFocusable { get; set; }

		public bool IsBlocking { get; set; }

		public bool IsCancelProgress { get; set; }

		public bool AllowEnabledWhileParentDisabled { get; set; }

		public string Context { get; set; }

        public string WidgetTag
		{ get; set; }

        public string WidgetBlockingMethodStr
        { get; set; }


        public string Type
		{ get; set; }

		public string ViewTag
		{ get; set; }

		public ActionType GetActionType()
		{
			// Parsing ignores case, so "push" gives PUSH; Type is not set by the constructor, so a
			// call before Type is assigned throws ArgumentNullException, and a name outside
			// ActionType throws ArgumentException.
			return (ActionType) Enum.Parse(typeof (ActionType), Type, true);
		}

		public ActionContextType GetContextType()
		{
			return (ActionContextType) Enum.Parse(typeof(ActionContextType), Context,true);
		}

		/// <summary>
		/// Makes a shallow copy of an NAction. 
		/// </summary>
		/// <returns> A new NAction with all fields of the original.</returns>
		public NAction GetCopy()
		{
			// MemberwiseClone copies references, so the copy and the original share the same Icon
			// object.
			return (NAction) MemberwiseClone();

		}
		
	}
}

/*
 * Reports a change to a widget's value, identified by tag, view tag and widget kind as its enum
 * name. The no-value, single-string and string-array overloads chain to the constructor that takes
 * a CommandType, using WIDGETCHANGE; subclasses call that constructor with their own type.
 * IgnoreAfterDispose returns true.
 */
using System;
using System.Windows;

namespace IxteTia.Bridge {
	public class WidgetChangeCommand : MainWindowCommand {
		public enum ChangeWidgetType {
			BROWSER,
			CHECKBORDERPANEL,
			CHECKBOX,
			CHECKBOX_SELECTOR,
			COLOR,
			COMBOBOX,
			EQUATIONLABEL,
			LISTBOX,
			PUSHBUTTON,
			RADIO,
			SECTION,
			SLIDER,
			TEXTAREA,
			CODEAREA,
			TEXTFIELD,
			TABBEDPANE,
			TABLE,
			TOGGLEBUTTON,
			TREE
		}

		/// <summary>
		/// With no value, an empty string array is sent as Value, not null.
		/// </summary>
		public WidgetChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeWidgetType type) : this(mainWindow, tag, viewTag, type, new string[] {}) { }
		/// <summary>
		/// A single value is wrapped in a one-element array, so Value is always an array.
		/// </summary>
		public WidgetChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeWidgetType type, string value) : this(mainWindow, tag, viewTag, type, CommandType.WIDGETCHANGE, new string[] {value}) { }
		public WidgetChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeWidgetType type, string[] value) : this(mainWindow, tag, viewTag, type, CommandType.WIDGETCHANGE, value) { }
		/// <summary>
		/// Builds its parameters directly instead of chaining, and sends an int array as Value.
		/// </summary>
		public WidgetChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeWidgetType type, int[] value) : base(mainWindow, CommandType.WIDGETCHANGE) {
			AddParameter("Tag", tag);
			AddParameter("View", viewTag);
			AddParameter("Type", type.ToString());
			AddParameter("Value", value);
		}

		public WidgetChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeWidgetType type, CommandType commandType, string[] value) : base(mainWindow, commandType) {
			AddParameter("Tag", tag);
			AddParameter("View", viewTag);
			AddParameter("Type", type.ToString());
			AddParameter("Value", value);
		}

		public override bool IgnoreAfterDispose() {
			return true;
		}
	}
}

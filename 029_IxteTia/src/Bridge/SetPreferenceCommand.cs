/*
 * Sets a named preference. The value's parameter name marks its type (String, Boolean or
 * StringArray), so each overload sends Name with one typed value.
 */
using System;
using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit a set preference command.
	 */
	public class SetPreferenceCommand : Rennetor.Command.BridgeCommand {

		public SetPreferenceCommand(string name, string value) : base(CommandType.SETPREFERENCE) {
			AddParameter("Name", name);
			AddParameter("String", value);
		}

		public SetPreferenceCommand(string name, bool value) : base(CommandType.SETPREFERENCE) {
			AddParameter("Name", name);
			AddParameter("Boolean", value);
		}

		public SetPreferenceCommand(string name, string[] value) :  base(CommandType.SETPREFERENCE) {
			AddParameter("Name", name);
			AddParameter("StringArray", value);
		}

	}
}

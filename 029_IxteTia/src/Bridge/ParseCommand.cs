/*
 * Sends data to be parsed into the requested ReturnType, passed as the enum name. The parameter
 * name marks the data's shape: Data for one string, DataArray for a list and Data2DArray for rows.
 * Property is added only when it is non-null.
 */
namespace IxteTia.Bridge {
	public class ParseCommand : Rennetor.Command.BridgeCommand {
		public enum ReturnType {
			COMPLEX,
			COMPLEXMATRIX,
			DOUBLE,
			DOUBLEMATRIX,
			INT,
		}

		public ParseCommand(ReturnType type, string data, string property) : base(CommandType.PARSE) {
			AddParameter("ReturnType", type.ToString());
			AddParameter("Data", data);
			if ( property != null )
				AddParameter("Property", property);
		}

		public ParseCommand(ReturnType type, string[] data, string property) : base(CommandType.PARSE) {
			AddParameter("ReturnType", type.ToString());
			AddParameter("DataArray", data);
			if ( property != null )
				AddParameter("Property", property);
		}

		public ParseCommand(ReturnType type, string[][] data, string property) : base(CommandType.PARSE) {
			AddParameter("ReturnType", type.ToString());
			AddParameter("Data2DArray", data);
			if ( property != null )
				AddParameter("Property", property);
		}
	}
}

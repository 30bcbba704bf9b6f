using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents info exchange from Cad  to Rennetor and back
	/// </summary>	
	public class NCadAddinData {
		
		public string Answer {
			get;
			set;
		}
		public string Command {
			get;
			set;
		}
		public string[] Parameters {
			get;
			set;
		}
		public List<int[]> IntMatrix {
			get;
			set;
		}
		
		public NCadAddinData() {
			IntMatrix = new List<int[]>(); 
		}
	}
}

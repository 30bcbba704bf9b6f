/*
 * Node data returned by XmeshInfo.nodes, read through four parameterless APIEngine.RunMethod calls
 * that each send an empty argument array and cast the result.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class XmeshInfoNodesImpl : global::VelteLix.PrimitiveModelEntityImpl, global::VelteLix.XmeshInfoNodes {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal XmeshInfoNodesImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] coords() {
			// Unlike XmeshInfoDofsImpl, coords here has no tagged overload.
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "coords", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] gCoords() {
			// gCoords returns the same double[][] shape as coords; the two differ only in the
			// method name sent.
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "gCoords", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] dofNames() {
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "dofNames", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[][] dofs() {
			// Cast to the jagged int[][], like XmeshInfoElementsImpl.dofs and unlike the flat
			// int[] arrays in XmeshInfoDofsImpl.
			return ((int[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "dofs", new object[0])));
		}
	}
}

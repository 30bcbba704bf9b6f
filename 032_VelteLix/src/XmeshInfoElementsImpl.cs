/*
 * Exposes element arrays through parameterless APIEngine.RunMethod calls that each send an empty
 * argument array. Results are jagged double or int arrays, or a string[].
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class XmeshInfoElementsImpl : global::VelteLix.PrimitiveModelEntityImpl, global::VelteLix.XmeshInfoElements {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal XmeshInfoElementsImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] localCoords() {
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "localCoords", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[][] nodes() {
			// Unlike XmeshInfoDofsImpl.nodes, which casts to int[], this nodes is cast to the
			// jagged int[][].
			return ((int[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "nodes", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] localDofNames() {
			// localDofNames is the only string[] result here.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "localDofNames", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] localDofCoords() {
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "localDofCoords", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[][] dofs() {
			// dofs is also cast to int[][], matching nodes.
			return ((int[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "dofs", new object[0])));
		}
	}
}

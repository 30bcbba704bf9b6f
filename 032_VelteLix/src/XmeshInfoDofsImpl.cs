/*
 * Exposes only getters for dof arrays. Every method except coords(string) sends an empty argument
 * array to APIEngine.RunMethod and casts the result to int[], double[][] or string[]. Each call is
 * a separate round trip, so nothing here keeps the arrays aligned with one another.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class XmeshInfoDofsImpl : global::VelteLix.PrimitiveModelEntityImpl, global::VelteLix.XmeshInfoDofs {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal XmeshInfoDofsImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[] geomNums() {
			// geomNums and nodes are each cast to a flat int[].
			return ((int[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "geomNums", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[] nodes() {
			return ((int[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "nodes", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] coords() {
			// coords() and coords(string) share one name; the overload adds a STRING pair carrying
			// xdGeomTag and keeps the same double[][] cast.
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "coords", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] coords(string xdGeomTag) {
			global::VelteLix.XmeshInfoDofsImpl target = this;
			string methodName = "coords";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = xdGeomTag;
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] gCoords() {
			// gCoords also returns double[][] and differs from coords only in the method name
			// sent.
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "gCoords", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] dofNames() {
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "dofNames", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[] nameInds() {
			// nameInds and solVectorInds both return int[] through the same cast, which passes a
			// null result through and throws InvalidCastException for other types.
			return ((int[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "nameInds", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[] solVectorInds() {
			return ((int[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "solVectorInds", new object[0])));
		}
	}
}

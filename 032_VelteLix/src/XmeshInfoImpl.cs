/*
 * Returns geometry tags, mesh types, mesh cases, field data and the dof count directly. It also
 * hands out XmeshInfoDofs, XmeshInfoNodes and XmeshInfoElements objects, whose own getters fetch
 * the detailed arrays. Every method is a single APIEngine.RunMethod call, and overloads with a
 * geomTag add one STRING pair under the same method name. Results are cast from object, so the int
 * result of nDofs is unboxed and throws NullReferenceException on null.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class XmeshInfoImpl : global::VelteLix.PrimitiveModelEntityImpl, global::VelteLix.XmeshInfo {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal XmeshInfoImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] geoms() {
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "geoms", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.XmeshInfoDofs dofs() {
			// Returns an XmeshInfoDofs, whose coords(string) can take a further tag.
			return ((global::VelteLix.XmeshInfoDofs)(global::VelteLix.Engine.APIEngine.RunMethod(this, "dofs", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.XmeshInfoNodes nodes() {
			// Parameterless nodes sends an empty array; the overload below passes geomTag as one
			// STRING pair and casts to the same XmeshInfoNodes type.
			return ((global::VelteLix.XmeshInfoNodes)(global::VelteLix.Engine.APIEngine.RunMethod(this, "nodes", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.XmeshInfoNodes nodes(string geomTag) {
			global::VelteLix.XmeshInfoImpl target = this;
			string methodName = "nodes";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = geomTag;
			return ((global::VelteLix.XmeshInfoNodes)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.XmeshInfoElements elements(string meshType) {
			global::VelteLix.XmeshInfoImpl target = this;
			string methodName = "elements";
			// There is no parameterless elements; meshType is always sent, as the first STRING
			// pair.
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = meshType;
			return ((global::VelteLix.XmeshInfoElements)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.XmeshInfoElements elements(string meshType, string geomTag) {
			global::VelteLix.XmeshInfoImpl target = this;
			string methodName = "elements";
			// Two STRING pairs, meshType at 0 and 1 then geomTag at 2 and 3; since both are
			// strings, swapping them at a call site still compiles.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = meshType;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[3] = geomTag;
			return ((global::VelteLix.XmeshInfoElements)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int nDofs() {
			// Unboxing cast to int: a null result throws NullReferenceException, and a boxed long
			// or any other type throws InvalidCastException.
			return ((int)(global::VelteLix.Engine.APIEngine.RunMethod(this, "nDofs", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] meshTypes() {
			// meshTypes() and meshTypes(string) both return string[]; only the extra STRING pair
			// differs.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "meshTypes", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] meshTypes(string geomTag) {
			global::VelteLix.XmeshInfoImpl target = this;
			string methodName = "meshTypes";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = geomTag;
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] meshCases() {
			// meshCases takes no geometry tag, unlike meshTypes.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "meshCases", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] fieldNames() {
			// fieldNames and fieldNDofs are two separate calls; nothing here ties the entries of
			// one array to the entries of the other.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "fieldNames", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[] fieldNDofs() {
			return ((int[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "fieldNDofs", new object[0])));
		}
	}
}

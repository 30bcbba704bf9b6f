/*
 * Typed list of view features that adds create and move, both forwarding to APIEngine.RunMethod
 * with tag/value argument pairs. create returns the result cast to ViewFeature, and move returns
 * nothing.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class ViewFeatureListImpl : global::VelteLix.PropFeatureListImpl, global::VelteLix.ViewFeatureList {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal ViewFeatureListImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.ViewFeature create(string tag, string type) {
			global::VelteLix.ViewFeatureListImpl target = this;
			string methodName = "create";
			// tag and type each get a STRING marker, giving four entries in tag-then-type order.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = tag;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[3] = type;
			return ((global::VelteLix.ViewFeature)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void move(string tag, int newPosition) {
			global::VelteLix.ViewFeatureListImpl target = this;
			string methodName = "move";
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = tag;
			// newPosition is boxed as an int behind an INT tag, after the STRING pair for the tag;
			// no range check is made here.
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INT;
			arguments[3] = newPosition;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
	}
}

/*
 * Reaches the parts of a view (hidden objects, hidden entities, axis, camera and lights) by asking
 * APIEngine.RunMethod for each and casting the returned object. Collections come in pairs: a
 * parameterless form returns the list type, and a tag form returns one item, sending the tag as a
 * single STRING pair.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class ViewBaseImpl : global::VelteLix.PropFeatureImpl, global::VelteLix.ViewBase {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal ViewBaseImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.HideDrawList hideObjects() {
			// Casts to HideDrawList; the tagged overload sends the same name and casts to HideDraw
			// instead.
			return ((global::VelteLix.HideDrawList)(global::VelteLix.Engine.APIEngine.RunMethod(this, "hideObjects", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.HideDraw hideObjects(string tag) {
			global::VelteLix.ViewBaseImpl target = this;
			string methodName = "hideObjects";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = tag;
			return ((global::VelteLix.HideDraw)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.HideGeomList hideEntities() {
			// hideEntities mirrors hideObjects, with HideGeomList and HideGeom as the list and
			// item types.
			return ((global::VelteLix.HideGeomList)(global::VelteLix.Engine.APIEngine.RunMethod(this, "hideEntities", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.HideGeom hideEntities(string tag) {
			global::VelteLix.ViewBaseImpl target = this;
			string methodName = "hideEntities";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = tag;
			return ((global::VelteLix.HideGeom)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.ViewFeature axis() {
			// axis and camera take no tag and both cast to ViewFeature, so each returns one
			// feature, not a list.
			return ((global::VelteLix.ViewFeature)(global::VelteLix.Engine.APIEngine.RunMethod(this, "axis", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.ViewFeature camera() {
			return ((global::VelteLix.ViewFeature)(global::VelteLix.Engine.APIEngine.RunMethod(this, "camera", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.ViewFeatureList light() {
			// The items of light are ViewFeature, the same type that axis and camera return.
			return ((global::VelteLix.ViewFeatureList)(global::VelteLix.Engine.APIEngine.RunMethod(this, "light", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.ViewFeature light(string tag) {
			global::VelteLix.ViewBaseImpl target = this;
			string methodName = "light";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = tag;
			return ((global::VelteLix.ViewFeature)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
	}
}

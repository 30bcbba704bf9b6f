/*
 * Gives access to a view's hide lists, axis, camera and lights by forwarding each call to the
 * engine and casting the reply. hideObjects, hideEntities and light each pair a parameterless form
 * that returns a list with a tag-taking form that returns one member, and both forms use the same
 * remote name.
 */
using VelteLix.Engine;
namespace VelteLix
{
	public class ViewImpl : ViewFeatureImpl, View
	{

		internal ViewImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}

		public HideDrawList hideObjects()
		{
            return (HideDrawList)APIEngine.RunMethod(this, "hideObjects", new object[] { });
		}

		public HideDraw hideObjects(string tag)
		{
			// The tag goes as one STRING-tagged pair, and the cast to HideDraw requires the reply
			// to be a single item rather than the list.
			return (HideDraw)APIEngine.RunMethod(this, "hideObjects", new object[] {PrimitiveDataTypeSerializer.STRING, tag});
		}

		public HideGeomList hideEntities()
		{
            return (HideGeomList)APIEngine.RunMethod(this, "hideEntities", new object[] { });
		}

		public HideGeom hideEntities(string tag)
		{
			return (HideGeom)APIEngine.RunMethod(this, "hideEntities", new object[] {PrimitiveDataTypeSerializer.STRING, tag});
		}

		public ViewFeature axis()
		{
            // axis and camera take no tag and cast the reply to a single ViewFeature.
            return (ViewFeature)APIEngine.RunMethod(this, "axis", new object[] { });
		}

		public ViewFeature camera()
		{
            return (ViewFeature)APIEngine.RunMethod(this, "camera", new object[] { });
		}

		public ViewFeatureList light()
		{
            return (ViewFeatureList)APIEngine.RunMethod(this, "light", new object[] { });
		}

		public ViewFeature light(string tag)
		{
			return (ViewFeature)APIEngine.RunMethod(this, "light", new object[] {PrimitiveDataTypeSerializer.STRING, tag});
		}
    }
}

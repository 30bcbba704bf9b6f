/*
 * Creates views in a list through the engine's create method, and the overloads differ only in
 * their tags. create("v", "g") sends STRING, STRING; adding workPlane appends a third STRING pair;
 * create("v", 3) sends INT for viewdim instead.
 */
using VelteLix.Engine;
namespace VelteLix
{
	public class ViewListImpl : ModelEntityListImpl<View>, ViewList
	{

		internal ViewListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}

		public View create(string tag, string geom)
		{
			return (View)APIEngine.RunMethod(this, "create", new object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, geom});
		}

		public View create(string tag, string geom, string workPlane)
		{
			return (View)APIEngine.RunMethod(this, "create", new object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, geom, PrimitiveDataTypeSerializer.STRING, workPlane});
		}

		public View create(string tag, int viewdim)
		{
			// An int argument cannot bind to the string overloads, so this INT-tagged form is
			// chosen.
			return (View)APIEngine.RunMethod(this, "create", new object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, viewdim});
		}
    }
}

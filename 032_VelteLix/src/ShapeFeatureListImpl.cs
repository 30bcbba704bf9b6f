/*
 * Creates shape features in a list by sending the tag and sfname as two STRING-tagged pairs to the
 * engine's create method and casting the reply to ShapeFeature.
 */
using VelteLix.Engine;
namespace VelteLix
{
	public class ShapeFeatureListImpl : ModelEntityListImpl<ShapeFeature>, ShapeFeatureList
	{

		internal ShapeFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}

		public ShapeFeature create(string tag, string sfname)
		{
			return (ShapeFeature)APIEngine.RunMethod(this, "create", new object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, sfname});
		}
    }
}

/*
 * Declares a list of shape features, each created from a tag and an sfname.
 */
namespace VelteLix
{

	public interface ShapeFeatureList : ModelEntityList<ShapeFeature>
	{
	  ShapeFeature create(string tag, string sfname);
	}
}

/*
 * Declares a movable list of selection features, created by tag with an optional feature type.
 */
namespace VelteLix
{

	public interface SelectionList : ModelEntityList<SelectionFeature>, SelectionContainer, IListMove
	{
	  SelectionFeature create(string tag);
	  SelectionFeature create(string tag, string featureType);
	}
}

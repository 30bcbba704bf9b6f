/*
 * Declares a view base with hide lists for objects and for entities, axis and camera features, and
 * lights looked up by tag.
 */
namespace VelteLix
{

	public interface ViewBase : PropFeature, SelectionEntity
	{
	  HideDrawList hideObjects();
	  HideDraw hideObjects(string tag);

	  HideGeomList hideEntities();
	  HideGeom hideEntities(string tag);

	  ViewFeature axis();
	  ViewFeature camera();

	  ViewFeatureList light();
	  ViewFeature light(string tag);
	}
}

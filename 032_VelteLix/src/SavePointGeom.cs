/*
 * Declares a save point geom that exposes selection and view lists, each with a lookup by tag.
 */
namespace VelteLix
{

	public interface SavePointGeom : ModelEntity, PrimitiveModelEntity
	{
	  SavePointSelectionList selection();
	  SavePointSelection selection(string tag);
	  SavePointViewList view();
	  SavePointView view(string tag);
	}
}

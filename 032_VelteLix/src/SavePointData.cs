/*
 * Declares save point data that holds save point geoms, available as a list or by tag.
 */
namespace VelteLix
{

	public interface SavePointData : ModelEntity, PrimitiveModelEntity
	{
	  SavePointGeomList geom();

	  SavePointGeom geom(string tag);
	}
}

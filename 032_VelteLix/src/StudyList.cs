/*
 * Declares a generic model entity list of studies, each created from a tag alone.
 */
namespace VelteLix
{

	public interface StudyList : GenericModelEntityList<Study>
	{
	  Study create(string tag);
	}
}

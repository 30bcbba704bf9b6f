/*
 * Declares a list of views created from a geom, from a geom and a workPlane, or from an int
 * viewdim.
 */
namespace VelteLix
{

	public interface ViewList : ModelEntityList<View>
	{
	  View create(string tag, string geom);
	  View create(string tag, string geom, string workPlane);
	  View create(string tag, int viewdim);
	}
}

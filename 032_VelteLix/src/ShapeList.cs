/*
 * Declares a list of shapes, each created from a tag and a frame tag.
 */
namespace VelteLix
{

	public interface ShapeList : ModelEntityList<Shape>
	{
	  Shape create(string tag, string frameTag);
	}
}

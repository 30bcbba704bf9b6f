/*
 * Declares a shape tied to a frame. It holds shape features, a valuetype, an element set, slits,
 * and up, down and domain flux settings. Each readable setting has a setter overload that returns
 * Shape for chaining. domainFlux takes a jagged string table together with a frame tag.
 */
namespace VelteLix
{

	public interface Shape : SelectionEntity, StudyContainer
	{
	  ShapeFeatureList feature();
	  string frame();
	  Shape frame(string frameTag);
	  string valuetype();
	  Shape valuetype(string type);
	  ShapeFeature feature(string tag);
	  string[] fieldVariable();

	  string elementSet();
	  Shape elementSet(string expr);
	  LocalSelection slits();
	  string upFlux();
	  Shape upFlux(string fluxName);

	  string downFlux();
	  Shape downFlux(string fluxName);

	  Shape domainFlux(string[][] domFlux, string frameTag);
	  bool smoothBoundaryFlux();
	  Shape smoothBoundaryFlux(bool smooth);

	  /// <summary>
	  /// This declares selection() with the narrower XDLocalSelection return type, which hides
	  /// SelectionEntity's LocalSelection selection(), so an implementation must supply both
	  /// members.
	  /// </summary>
	  XDLocalSelection selection();

	  ShapeFeature create(string tag, string sfname);
	}
}

/*
 * Declares an entity that owns a LocalSelection and is also a SelectionContainer.
 */
namespace VelteLix
{

	public interface SelectionEntity : ModelEntity, PrimitiveModelEntity, SelectionContainer
	{
	  LocalSelection selection();
	}
}

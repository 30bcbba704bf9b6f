/*
 * An expression entity that can be selected and can contain selections and studies. It exposes its
 * selection as an XDLocalSelection and has a plain generic list type.
 */
namespace VelteLix {
	public interface Init : ExpressionEntity, SelectionEntity, SelectionContainer, StudyContainer, ExpressionBase {
		XDLocalSelection    selection();
	}

	public interface InitList : GenericModelEntityList<Init> {
	}
}

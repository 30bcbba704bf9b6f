/*
 * An entity with enable and disable switches and a completion flag, written by complete(bool) and
 * queried by isComplete.
 */
namespace VelteLix {
	public interface History : ModelEntity {
		void		enable();
		void		disable();
		void		complete(bool isComplete);
		bool		isComplete();
	}
}

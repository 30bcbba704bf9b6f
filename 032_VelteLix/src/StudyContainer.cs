/*
 * Neither extends nor declares anything, so it serves only as a type.
 */
namespace VelteLix {
	public interface StudyContainer {
	}
}

/*
 * Declares no members, so a CoeffFeature offers exactly what ParameterEntity declares.
 */
namespace VelteLix {
	public interface CoeffFeature : ParameterEntity {
	}
}

/*
 * Declares a study that holds study features and offers run and runNoGen. It also creates, shows
 * or lists auto solver sequences for a given type string.
 */
namespace VelteLix
{


	public interface Study : ModelEntity, PrimitiveModelEntity, StudyContainer
	{
	  StudyFeatureList feature();
	  StudyFeature feature(string study);

		void run();

		void runNoGen();
	  void createAutoSequences(string type);
	  void showAutoSequences(string type);
	  string[] getSolverSequences(string type);

	  StudyFeature create(string tag, string type);
	}
}

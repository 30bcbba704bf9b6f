/*
 * Declares a list of solver sequences created by tag, optionally tied to a study tag and a
 * variables tag, with a run over the whole list.
 */
namespace VelteLix
{

	public interface SolverSequenceList : ModelEntityList<SolverSequence>
	{
	  SolverSequence create(string tag);
	  SolverSequence create(string tag, string studyTag);
	  SolverSequence create(string tag, string studyTag, string variablesTag);
	  void run();
	}
}

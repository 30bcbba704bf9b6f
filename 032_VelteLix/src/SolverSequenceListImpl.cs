/*
 * Wraps the list of solver sequences. Each create overload sends one to three strings to
 * APIEngine.RunMethod under the name "create" and casts the result to SolverSequence, while run
 * sends no arguments.
 */
using VelteLix.Engine;


namespace VelteLix
{
    public class SolverSequenceListImpl : ModelEntityListImpl<SolverSequence>, SolverSequenceList
    {
		
        internal SolverSequenceListImpl(int ModelID, int ObjectID) :
            base(ModelID, ObjectID)
        {
        }
	
		public SolverSequence create(string tag)
		{
			return (SolverSequence)APIEngine.RunMethod(this, "create", 
					ArgType.Str, tag);
		}
	
		/// <summary>
		/// studyTag and variablesTag are appended as further Str pairs, in parameter order, after
		/// tag.
		/// </summary>
		public SolverSequence create(string tag, string studyTag)
		{
			return (SolverSequence)APIEngine.RunMethod(this, "create", 
					ArgType.Str, tag, 
					ArgType.Str, studyTag);
		}
	
		public SolverSequence create(string tag, string studyTag, string variablesTag)
		{
			return (SolverSequence)APIEngine.RunMethod(this, "create", 
					ArgType.Str, tag, 
					ArgType.Str, studyTag, 
					ArgType.Str, variablesTag);
		}
	
		public void run()
		{
			APIEngine.RunMethod(this, "run");
		}
	}
}

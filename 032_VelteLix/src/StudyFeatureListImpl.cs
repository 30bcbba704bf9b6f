/*
 * Wraps the list of study features. create sends a tag and a type as Str pairs and casts the
 * result to StudyFeature, and move sends a tag with an Int position.
 */
using VelteLix.Engine;


namespace VelteLix
{
    public class StudyFeatureListImpl : PropFeatureListImpl, StudyFeatureList
    {
		
        internal StudyFeatureListImpl(int ModelID, int ObjectID) :
            base(ModelID, ObjectID)
        {
        }
	
		public StudyFeature create(string tag, string type)
		{
			return (StudyFeature)APIEngine.RunMethod(this, "create", 
					ArgType.Str, tag, 
					ArgType.Str, type);
		}
	
		public void move(string tag, int newPosition)
		{
			APIEngine.RunMethod(this, "move", ArgType.Str, tag, 
					ArgType.Int, newPosition);
		}
	}
}

/*
 * Exposes a study feature through APIEngine.RunMethod calls. Most settings come in pairs: the
 * overload without the value returns the current setting, and the one with a value is typed to
 * return a StudyFeature. activate is the one call here that sends an ArgType.Boolean pair.
 */
using System;
using VelteLix.Engine;


namespace VelteLix
{
    public class StudyFeatureImpl : PropFeatureImpl, StudyFeature
    {
		
        internal StudyFeatureImpl(int ModelID, int ObjectID) :
            base(ModelID, ObjectID)
        {
        }
	
		public string type()
		{
			return (string)APIEngine.RunMethod(this, "type");
		}
	
		public string mesh(string geom)
		{
			return (string)APIEngine.RunMethod(this, "mesh", 
					ArgType.Str, geom);
		}
	
		/// <summary>
		/// Compared with the one-argument mesh, the extra Str pair selects this overload, and its
		/// result is cast to StudyFeature rather than string.
		/// </summary>
		public StudyFeature mesh(string geom, string mesh)
		{
			return (StudyFeature)APIEngine.RunMethod(this, "mesh", 
					ArgType.Str, geom, 
					ArgType.Str, mesh);
		}
	
		public MultigridLevelList mglevel()
		{
			return (MultigridLevelList)APIEngine.RunMethod(this, "mglevel");
		}
	
		public MultigridLevel mglevel(string level)
		{
			return (MultigridLevel)APIEngine.RunMethod(this, "mglevel", 
					ArgType.Str, level);
		}
	
		public StudyFeature activate(string physics, bool state)
		{
			return (StudyFeature)APIEngine.RunMethod(this, "activate", 
					ArgType.Str, physics, 
					ArgType.Boolean, state);
		}
	
		/// <summary>
		/// Unboxed as bool, so a null result throws NullReferenceException.
		/// </summary>
		public bool activate(string physics)
		{
			return (bool)APIEngine.RunMethod(this, "activate", 
					ArgType.Str, physics);
		}
	
		public StudyFeature discretization(string physics, string disc)
		{
			return (StudyFeature)APIEngine.RunMethod(this, "discretization", 
					ArgType.Str, physics, 
					ArgType.Str, disc);
		}
	
		public string discretization(string physics)
		{
			return (string)APIEngine.RunMethod(this, "discretization", 
					ArgType.Str, physics);
		}
	}
}

/*
 * Declares a weak entity whose intRule and weak lists are read, replaced whole, set by a single
 * name, or set at a position. It also carries a condition string.
 */
namespace VelteLix
{

	public interface Weak : SelectionEntity, StudyContainer
	{
	  Weak intRule(string[] irlist);
	  Weak intRule(int pos, string irule);
	  string[] intRule();
	  Weak intRule(string irule);

	  string[] weak();
	  Weak weak(string[] wlist);
	  Weak weak(string wname);
	  Weak weak(int pos, string wexpr);

	  string condition();
	  Weak condition(string condition);

	  XDLocalSelection selection();
	}
}

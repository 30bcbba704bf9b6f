/*
 * Declares a LocalSelection extension with an extraDim tag and extraDimSel selections looked up by
 * geom tag.
 */
namespace VelteLix
{

	public interface XDLocalSelection : LocalSelection
	{
	  string extraDim();
	  XDLocalSelection extraDim(string attachdimtag);
	  LocalSelection extraDimSel(string xdgeomtag);
	  string[] extraDimSel();
	}
}

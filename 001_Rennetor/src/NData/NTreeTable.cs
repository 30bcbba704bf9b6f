/*
 * An NTree subtype that adds no members of its own.
 */
namespace Rennetor.NData
{
   public class NTreeTable : NTree
    {
	}
}

/*
 * Adds a remaining flag to LocalSelectionImpl: remaining() sends the call and isRemaining() reads
 * the flag back as a bool.
 */
using VelteLix.Engine;

namespace VelteLix
{
	public class MeshSelectionImpl : LocalSelectionImpl, MeshSelection
	{
		internal MeshSelectionImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public void remaining()
		{
			APIEngine.RunMethod(this,"remaining");
		}

		public bool isRemaining()
		{
			// Unboxing requires a boxed bool; null throws at this cast.
			return (bool) APIEngine.RunMethod(this,"isRemaining");
		}
	}
}

/*
 * Creates and reorders selection features in a list by forwarding tag-based calls to the engine
 * with STRING or INT argument tags. The two create overloads share a remote name and differ only
 * by the extra STRING featureType pair.
 */
using VelteLix.Engine;
namespace VelteLix
{
	public class SelectionListImpl : ModelEntityListImpl<SelectionFeature>, SelectionList
	{

		internal SelectionListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}

		public new SelectionFeature create(string tag)
		{
			return (SelectionFeature)APIEngine.RunMethod(this, "create", new object[] {PrimitiveDataTypeSerializer.STRING, tag});
		}

		public new SelectionFeature create(string tag, string featureType)
		{
			return (SelectionFeature)APIEngine.RunMethod(this, "create", new object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, featureType});
		}

		public new void move(string tag, int newPosition)
		{
			// Any engine reply is discarded because the method returns void.
			APIEngine.RunMethod(this, "move", new object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition});
		}
    }
}

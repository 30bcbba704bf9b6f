/*
 * Carries one block of binary file data matched by BinaryID, with GetCopy yielding a copy that
 * holds no data.
 */
namespace Rennetor.NData
{
	public class NFileDataBlock : NFileTransfer
	{

        public int BinaryID { get; set; }
        public byte[] Data { get; private set; }

        public override void StoreBinaryData(int ID, byte[] binaryData)
        {
            // Only an array whose ID equals BinaryID and which is not empty is kept; a null array
            // throws NullReferenceException at the Length check.
            if (BinaryID == ID && binaryData.Length > 0)
            {
                Data = binaryData;
            }
        }

        public override NFileTransfer GetCopy()
        {
            NFileDataBlock copy = (NFileDataBlock) this.MemberwiseClone();
            // The copy keeps BinaryID but holds no Data until StoreBinaryData is called again with
            // that ID.
            copy.Data = null;
            return copy;
        }
				
	}
}

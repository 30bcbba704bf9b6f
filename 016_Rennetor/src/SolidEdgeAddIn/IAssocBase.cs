/*
 * Reads and writes one matched flag held by the implementing type.
 */
namespace Rennetor.SolidEdgeAddIn
{
    public interface IAssocBase
    {
        bool GetIsMatched();
        void SetIsMatched(bool isMatched);
    }
}

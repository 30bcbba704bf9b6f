/*
 * Read-only element description: names, unique id, category id and name, and from-room and to-room
 * strings.
 */
namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IElementInfo
    {
        string Name { get; }

        string ElementTypeName { get; }

        string UniqueId { get; }

        int CategoryId { get; }

        string CategoryName { get; }

        string FromRoom { get; }

        string ToRoom { get; }
    }
}

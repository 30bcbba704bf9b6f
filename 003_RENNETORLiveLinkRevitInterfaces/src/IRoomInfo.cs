/*
 * Room record with level id and name, room name, unique id, integer room number, and selected and
 * enabled flags, all settable.
 */
namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IRoomInfo
    {
        int LevelId { get; set; }

        string LevelName { get; set; }

        string Name { get; set; }

        string UniqueId { get; set; }

        int RoomNumber { get; set; }

        bool Selected { get; set; }

        bool Enabled { get; set; }
    }
}

/*
 * Describes a category by name and integer id, with settable selection-creation and enabled flags.
 */
namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface ICategoryInfo
    {
        string Name { get; set; }

        int CategoryId { get; set; }

        bool CreateSelections { get; set; }

        bool Enabled { get; set; }
    }
}

/*
 * One selectable view: the caption shown in the tree and the unique id taken from the AddViews
 * tuple.
 */
namespace RENNETOR.LiveLink.Revit.WPF
{
    public class ViewInfo
    {
        public string Name { get; set; }
        public string UniqueId { get; set; }
    }
}

/*
 * One tree node that groups views under a caption; its ViewInfos become the child nodes in
 * SelectView.
 */
using System.Collections.Generic;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public class ViewCategoryInfo
    {
        public string Name { get; set; }
        public int ViewTypeId { get; set; }
        public List<ViewInfo> ViewInfos { get; set; }
    }
}

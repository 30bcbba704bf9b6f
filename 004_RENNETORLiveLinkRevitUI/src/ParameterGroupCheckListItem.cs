/*
 * Wraps a built-in parameter group, so lists that display items through ToString show Revit's
 * label for that group.
 */
using Autodesk.Revit.DB;

namespace RENNETOR.LiveLink.Revit.UI
{
    public class ParameterGroupCheckListItem
    {
        public ParameterGroupCheckListItem(BuiltInParameterGroup builtInParameterGroup)
        {
            BuiltInParameterGroup = builtInParameterGroup;
        }

        public BuiltInParameterGroup BuiltInParameterGroup { get; set; }

        public override string ToString()
        {
            // The label is looked up through LabelUtils on every call and is never cached.
            return LabelUtils.GetLabelFor(BuiltInParameterGroup);
        }
    }
}

/*
 * NWidget subtype whose only addition is a string TargetAxis property.
 */
namespace Rennetor.NData
{
    public class NCanvas3d : NWidget {
        public string TargetAxis {
            get; set;
        }
    }
}

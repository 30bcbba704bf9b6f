/*
 * CAD operation request whose only data is the link name.
 */
namespace Rennetor.NData {
    public class NGetCadGeomUnits : NCadOperation {
        public string LinkName { get; set; }
    }
}

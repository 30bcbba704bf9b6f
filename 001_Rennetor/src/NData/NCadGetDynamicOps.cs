/*
 * CAD request carrying used operation IDs, which start as an empty array.
 */
namespace Rennetor.NData {
    public class NCadGetDynamicOps : NCadOperation {
        public string[] UsedOperationIDs { get; set; }

        public NCadGetDynamicOps() {
            UsedOperationIDs = new string[0];
        }
    }
}

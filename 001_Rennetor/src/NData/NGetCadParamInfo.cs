/*
 * CAD request with a link name and input names, which start as an empty array.
 */
namespace Rennetor.NData {
    public class NGetCadParamInfo : NCadOperation {
        public string LinkName { get; set; }
        public string[] InNames { get; set; }

        public NGetCadParamInfo() {
            InNames = new string[0];
        }

    }
}

/*
 * CAD request that pairs a link name with CAD feature text.
 */
namespace Rennetor.NData {
    public class NQueryCadFeatureVersion : NCadOperation {
        public string LinkName { get; set; }
        public string CadFeature { get; set; }
    }
}

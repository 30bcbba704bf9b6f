/*
 * CAD request pairing a link name with a CAD feature text.
 */
namespace Rennetor.NData {
    public class NQueryCadFeatureType : NCadOperation {
        public string LinkName { get; set; }
        public string CadFeature { get; set; }
    }
}

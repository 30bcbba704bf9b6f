/*
 * CAD request with a link name, an integer test function and a path.
 */
namespace Rennetor.NData {
    public class NCadTestFunction : NCadOperation {
        public string LinkName { get; set; }
        public int TestFunc { get; set; }
        public string Path { get; set; }
    }
}

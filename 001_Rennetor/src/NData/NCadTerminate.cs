/*
 * CAD operation request that carries only a link name.
 */
namespace Rennetor.NData {
    public class NCadTerminate : NCadOperation {
        public string LinkName { get; set; }
    }
}

/*
 * CAD operation request whose only data is a link name.
 */
namespace Rennetor.NData {
    public class NUsesCadIdsFile : NCadOperation {
        public string LinkName { get; set; }
    }
}

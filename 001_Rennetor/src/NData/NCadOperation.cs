/*
 * Empty base type shared by all CAD link operation requests.
 */
namespace Rennetor.NData {
    public class NCadOperation {
    }
}

/*
 * Help request data: a refresh-only flag and a SynchWithHelpInThisWindow text value.
 */
namespace Rennetor.NData {
    public class NHelpInfo {
        public bool RefreshOnly { get; set; }
        public string SynchWithHelpInThisWindow { get; set; }
    }
}

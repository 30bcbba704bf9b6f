/*
 * Tree item label parts: main, identifier and additional text plus an enabled flag.
 */
namespace Rennetor.NData {
    public class NTreeLabel {
        public string MainText { get; set; }
        public string IdentifierText { get; set; }
        public bool Enabled { get; set; }
        public string AdditionalText { get; set; }
    }
}

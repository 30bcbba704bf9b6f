/*
 * NDialog subtype holding a title, question text and a default string, with no behavior of its
 * own.
 */
namespace Rennetor.NData {
    public class NRequestDialog : NDialog {
        public string Title {
            get;
            set;
        }
        public string Question {
            get;
            set;
        }
        public string DefaultString {
            get;
            set;
        }
    }
}

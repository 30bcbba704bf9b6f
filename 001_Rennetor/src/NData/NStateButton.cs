/*
 * Caption, selection flag and large-size flag shared by selectable button widgets.
 */
namespace Rennetor.NData {
    public abstract class NStateButton : NWidget {
        public string Text { get; set; }
        public bool Selected { get; set; }
        public bool BigButton { get; set; }
    }
}

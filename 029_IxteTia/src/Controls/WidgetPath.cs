namespace IxteTia.Controls
{
    /// <summary>
    /// The Tag of a control made from a server widget: the view it is in, its widget tag and its path tag,
    /// plus the state the desktop keeps per control (muted events while the server updates it, card and
    /// section layout, big buttons).
    /// </summary>
    public class WidgetPath
    {
        public WidgetPath(string viewTag, string widgetTag, string pathTag)
        {
            ViewTag = viewTag;
            WidgetTag = widgetTag;
            PathTag = pathTag;
        }

        public string ViewTag { get; private set; }

        public string WidgetTag { get; private set; }

        public string PathTag { get; private set; }

        /// <summary>
        /// While true the control's change events are not sent to the server (the server is setting it).
        /// </summary>
        public bool IsMute { get; set; }

        public bool BigButton { get; set; }

        /// <summary>
        /// The card this control is in a card panel, and whether the panel packs to the visible card.
        /// </summary>
        public string CardTag { get; set; }

        public bool CardPackToVisible { get; set; }

        public bool SectionCollapsable { get; set; }
    }
}

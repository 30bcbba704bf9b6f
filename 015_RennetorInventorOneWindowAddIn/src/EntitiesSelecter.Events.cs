using Inventor;

namespace Rennetor.InventorOneWindowAddIn
{
    internal partial class EntitiesSelecter
    {
        /// <summary>
        /// Ends the running interaction, if any, and starts over with a new one from the command
        /// manager: its select events become m_selectEvents and the handlers of the current mode
        /// (entity selection or result picking) are attached. False when Inventor gives no interaction.
        /// </summary>
        internal bool ReinitInteractionEvent()
        {
            if (m_interactionEvent != null)
            {
                DetachSelectionEvents();
                DetachResultsPickEvents();
                m_interactionEvent.OnTerminate -= m_interactionEvent_OnTerminate;
                m_interactionEvent.Stop();
            }

            m_interactionEvent = m_invApplication.CommandManager.CreateInteractionEvents();
            if (m_interactionEvent == null)
            {
                m_selectEvents = null;
                return false;
            }
            m_selectEvents = m_interactionEvent.SelectEvents;
            m_interactionEvent.OnTerminate += m_interactionEvent_OnTerminate;
            AttachEvents();
            return true;
        }

        /// <summary>
        /// Entity selection: picks and un-picks of graphics nodes go to the selection handler.
        /// </summary>
        internal void AttachSeletionEvents()
        {
            if (m_selectEvents == null)
            {
                return;
            }
            DetachSelectionEvents();
            m_selectEvents.OnPreSelect += m_selectEvents_OnPreSelect;
            m_selectEvents.OnSelect += m_selectEvents_OnSelect;
            m_selectEvents.OnUnSelect += m_selectEvents_OnUnSelect;
        }

        internal void DetachSelectionEvents()
        {
            if (m_selectEvents == null)
            {
                return;
            }
            m_selectEvents.OnPreSelect -= m_selectEvents_OnPreSelect;
            m_selectEvents.OnSelect -= m_selectEvents_OnSelect;
            m_selectEvents.OnUnSelect -= m_selectEvents_OnUnSelect;
        }

        /// <summary>
        /// Result picking: mouse clicks in the view are sent to the desktop as line-of-sight clicks.
        /// </summary>
        internal void AttachResultsPickEvents()
        {
            if (m_interactionEvent == null)
            {
                return;
            }
            DetachResultsPickEvents();
            m_interactionEvent.MouseEvents.OnMouseClick += ResultsPickEvents_OnMouseClick;
            m_interactionEvent.MouseEvents.OnMouseMove += MouseEvents_OnMouseMove;
        }

        internal void DetachResultsPickEvents()
        {
            if (m_interactionEvent == null)
            {
                return;
            }
            m_interactionEvent.MouseEvents.OnMouseClick -= ResultsPickEvents_OnMouseClick;
            m_interactionEvent.MouseEvents.OnMouseMove -= MouseEvents_OnMouseMove;
        }
    }
}

/*
 * Gives a FrameworkElement drop-target behavior. DropBehavior subscribes to the element's
 * DragEnter, DragOver, DragLeave and Drop events and treats the element as an IDroppable. As the
 * drag moves, it tracks which half of the element the mouse is over and whether Ctrl is held. It
 * queries the target again only when one of these changes, and pushes the returned feedback to the
 * target. It also moves the drag source's visual through IDraggable. The cur/last fields carry
 * this state from one event to the next, and ClearCacheData resets them once a drag leaves or
 * drops.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Controls.DragDrop
{
    /// <summary>
    /// Create a drag and drop user experience by attaching DragDropBehavior behavior and specify
    /// a drag source and/or an drop target.
    /// </summary>
    internal abstract class DragDropBehaviorBase
    {
        protected FrameworkElement AssociatedObject;

        /// <summary>
        /// RegiserBehavior runs from this base constructor, so an override sees field initializers
        /// but nothing assigned in a derived constructor body.
        /// </summary>
        protected DragDropBehaviorBase(FrameworkElement uiElement)
        {
            this.AssociatedObject = uiElement;
            RegiserBehavior();
        }

        protected abstract void RegiserBehavior();
    }


    internal class DropBehavior : DragDropBehaviorBase
    {
        /// <summary>
        /// Null when the associated element does not implement IDroppable, in which case
        /// IsDropAllowed is false.
        /// </summary>
        private IDroppable DropTarget
        {
            get { return AssociatedObject as IDroppable; }
        }

        /// <summary>
        /// EXTERIOR marks "not over the element". Because GetMousePosition never returns it, the
        /// first allowed event of every drag counts as a position change.
        /// </summary>
        private DragDropMousePosition lastPos = DragDropMousePosition.EXTERIOR, curPos = DragDropMousePosition.EXTERIOR;
        private bool lastCtrlPressed, curCtrlPressed;
        /// <summary>
        /// Last answer from the drop target. ClearCacheData does not reset it, so it survives until
        /// the next query.
        /// </summary>
        private DragDropEffect curDragDropEffect = new DragDropEffect() { Detail = DragDropDetail.MOVE, FeedBack = DragDropFeedBack.SELECT };

        public DropBehavior(FrameworkElement uiElement)
            : base(uiElement)
        {
        }

        protected override void RegiserBehavior()
        {
            AssociatedObject.AllowDrop = true;

            AssociatedObject.DragEnter += DragEnter;
            AssociatedObject.DragOver += DragOver;
            AssociatedObject.DragLeave += DragLeave;
            AssociatedObject.Drop += Drop;
        }

        private void DragEnter(object sender, DragEventArgs e)
        {
            DropTarget.CreateFeedback();

            // Setting both Ctrl flags to the current state means Ctrl alone is not a change on
            // entry. Only the move from EXTERIOR to a half triggers the first DragOver query.
            lastCtrlPressed = curCtrlPressed = e.KeyStates.HasFlag(DragDropKeyStates.ControlKey);
            UpdateState(sender, e);
            e.Handled = true;
        }

        private void DragOver(object sender, DragEventArgs e)
        {
            UpdateState(sender, e);
            e.Handled = true;
        }

        private void UpdateState(object sender, DragEventArgs e)
        {
            // For data that lacks the target's allowed format, nothing is updated and e.Effects is
            // left as the event supplied it.
            if (!IsDropAllowed(e))
                return;

            curPos = GetMousePosition(e);
            curCtrlPressed = e.KeyStates.HasFlag(DragDropKeyStates.ControlKey);

            FetchDragDropEffects(sender, e);

            // State is not yet copied to last, so this repeats the test FetchDragDropEffects just
            // made. Feedback is redrawn only when the target was actually asked.
            if (IsDragDropEffectChanged())
            {
                DropTarget.UpdateFeedback(curDragDropEffect.FeedBack);
            }

            // The pointer position is taken relative to the source's VisualSource so the source
            // can place its drag visual in its own coordinates.
            Point dragPos = e.GetPosition(GetDragSource(e).VisualSource);
            GetDragSource(e).UpdatePosition(true, dragPos);

            // Copied only after the target has been queried, so the next event compares against
            // what the target last saw.
            lastCtrlPressed = curCtrlPressed;
            lastPos = curPos;
        }

        private void DragLeave(object sender, DragEventArgs e)
        {
            // The drag visual is hidden only for accepted data, but feedback and cached state are
            // cleared on every leave.
            if (IsDropAllowed(e))
            {
                Point dragPos = e.GetPosition(GetDragSource(e).VisualSource);
                GetDragSource(e).UpdatePosition(false, dragPos);
            }

            DropTarget.RemoveFeedback();

            ClearCacheData();
            e.Handled = true;
        }

        private void Drop(object sender, DragEventArgs e)
        {
            if (IsDropAllowed(e))
            {
                // Reuses the effect detail from the last query but recomputes the mouse half from
                // the drop point itself.
                DropTarget.Drop(new DragDropStatus()
                    {
                        Detail = curDragDropEffect.Detail,
                        MousePosition = GetMousePosition(e),
                    });
            }

            DropTarget.RemoveFeedback();

            ClearCacheData();
            e.Handled = true;
        }

        private void ClearCacheData()
        {
            curCtrlPressed = lastCtrlPressed = false;
            curPos = lastPos = DragDropMousePosition.EXTERIOR;
        }

        private void FetchDragDropEffects(object sender, DragEventArgs e)
        {
            if (IsDragDropEffectChanged())
            {
                // If Ctrl changed, the target is told through DragOperationChanged, even when the
                // half changed too. A half change alone goes to DragOver. Either way Detail is
                // COPY with Ctrl held and MOVE otherwise.
                if (lastCtrlPressed != curCtrlPressed)
                {
                    curDragDropEffect =
                        DropTarget.DragOperationChanged(
                            new DragDropStatus()
                            {
                                Detail = e.KeyStates.HasFlag(DragDropKeyStates.ControlKey) ? DragDropDetail.COPY : DragDropDetail.MOVE,
                                MousePosition = curPos,
                            });
                }
                else
                {
                    curDragDropEffect =
                        DropTarget.DragOver(
                            new DragDropStatus()
                            {
                                Detail = e.KeyStates.HasFlag(DragDropKeyStates.ControlKey) ? DragDropDetail.COPY : DragDropDetail.MOVE,
                                MousePosition = curPos,
                            });
                }
            }

            // Reapplied on every event, including those where the target was not asked, so the
            // cursor keeps showing the last answer.
            e.Effects = ConvertEffect(curDragDropEffect.Detail);
        }

        private DragDropEffects ConvertEffect(DragDropDetail detail)
        {
            switch (detail)
            {
                case DragDropDetail.NONE:
                    return DragDropEffects.None;
                case DragDropDetail.MOVE:
                // TARGET_MOVE shows the same Move cursor as MOVE. Any value not listed maps to
                // None.
                case DragDropDetail.TARGET_MOVE:
                    return DragDropEffects.Move;
                case DragDropDetail.COPY:
                    return DragDropEffects.Copy;
                case DragDropDetail.LINK:
                    return DragDropEffects.Link;
                default:
                    return DragDropEffects.None;
            }
        }

        private DragDropDetail ConvertEffect(DragDropEffects effect)
        {
            switch (effect)
            {
                case DragDropEffects.None:
                    return DragDropDetail.NONE;
                case DragDropEffects.Move:
                    return DragDropDetail.MOVE;
                case DragDropEffects.Copy:
                    return DragDropDetail.COPY;
                default:
                    return DragDropDetail.NONE;
            }
        }

        private IDraggable GetDragSource(DragEventArgs e)
        {
            // The drag data is stored under the target's AllowedDragSourceType format and read
            // back as the IDraggable that started the drag.
            return e.Data.GetData(DropTarget.AllowedDragSourceType) as IDraggable;
        }

        private bool IsDropAllowed(DragEventArgs e)
        {
            return (DropTarget != null && e.Data.GetDataPresent(DropTarget.AllowedDragSourceType));
        }

        private bool IsDragDropEffectChanged()
        {
            return curPos != lastPos || curCtrlPressed != lastCtrlPressed;
        }

        private DragDropMousePosition GetMousePosition(DragEventArgs e)
        {
            // Inclusive midpoint. For example, with ActualHeight 40, Y=20 is UPPER_HALF and Y=21
            // is LOWER_HALF.
            if (e.GetPosition(AssociatedObject).Y <= (AssociatedObject.ActualHeight / 2))
                return DragDropMousePosition.UPPER_HALF;
            else
                return DragDropMousePosition.LOWER_HALF;
        }
    }
}

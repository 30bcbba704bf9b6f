using System;
using System.Runtime.InteropServices;

namespace cscontext3d {
	public class ManagedMouseEvent : IDisposable {
#if NATIVE_RENDERER
		unsafe private flboost.bg* m_mouseEvent = null;

		unsafe private void Dispose_Internal () {
			flboost.bg* mouseEvent = m_mouseEvent;
			if (mouseEvent != null)
			{
				Module1.nb(mouseEvent);
				Module1.delete((void*) mouseEvent);
			}
			m_mouseEvent = null;
		}

		unsafe public flgraphics3d.MouseEvent* getNativeMouseEvent () {
				return Module1.nd(m_mouseEvent);
		}
#endif

		private static int getKeyBoardModifier (ManagedKeyBoardModifier managedType_) {
			int modifierType = 0;
			modifierType = ((((uint) managedType_) & ((uint) ManagedKeyBoardModifier.ModifierAlt)) == (uint) ManagedKeyBoardModifier.ModifierAlt) ? 1 : modifierType;
			modifierType = ((((uint) managedType_) & ((uint) ManagedKeyBoardModifier.ModifierControl)) == (uint) ManagedKeyBoardModifier.ModifierControl) ? (modifierType | 2) : modifierType;
			modifierType = ((((uint) managedType_) & ((uint) ManagedKeyBoardModifier.ModifierShift)) == (uint) ManagedKeyBoardModifier.ModifierShift) ? (modifierType | 4) : modifierType;
			return (((((uint) managedType_) & ((uint) ManagedKeyBoardModifier.ModifierWindows)) == (uint) ManagedKeyBoardModifier.ModifierWindows) ? (modifierType | 8) : modifierType);
		}

#if NATIVE_RENDERER
		private static flgraphics3d.MouseEventType getMouseEventType (ManagedMouseEventType eventType_) {
			switch (eventType_)
			{
				case ManagedMouseEventType.MouseMoveEvent:
					return flgraphics3d.MouseEventType.MOUSE_MOVE_EVENT;
				case ManagedMouseEventType.MouseDownEvent:
					return flgraphics3d.MouseEventType.MOUSE_DOWN_EVENT;
				case ManagedMouseEventType.MouseUpEvent:
					return flgraphics3d.MouseEventType.MOUSE_UP_EVENT;
				case ManagedMouseEventType.MouseClickEvent:
					return flgraphics3d.MouseEventType.MOUSE_CLICK_EVENT;
				case ManagedMouseEventType.MouseDoubleClickEvent:
	                return flgraphics3d.MouseEventType.MOUSE_DOUBLE_CLICK_EVENT;
				case ManagedMouseEventType.MouseEnterEvent:
					return flgraphics3d.MouseEventType.MOUSE_ENTER_EVENT;
				case ManagedMouseEventType.MouseLeaveEvent:
					return flgraphics3d.MouseEventType.MOUSE_LEAVE_EVENT;
				case ManagedMouseEventType.MouseWheelEvent:
					return flgraphics3d.MouseEventType.MOUSE_WHEEL_EVENT;
				case ManagedMouseEventType.MouseWheelKeyboardEvent:
					return flgraphics3d.MouseEventType.MOUSE_WHEEL_KEYBOARD_EVENT;
				case ManagedMouseEventType.GotKeyboardFocusEvent:
					return flgraphics3d.MouseEventType.GOT_KEYBOARD_FOCUS_EVENT;
				case ManagedMouseEventType.LostKeyboardFocusEvent:
					return flgraphics3d.MouseEventType.LOST_KEYBOARD_FOCUS_EVENT;
			}
			return flgraphics3d.MouseEventType.MOUSE_MOVE_EVENT;
		}
#endif

		unsafe protected virtual void Dispose ([MarshalAs(UnmanagedType.U1)] Boolean p_) {
#if NATIVE_RENDERER
			if (p_)
			{
				flboost.bg* mouseEvent = m_mouseEvent;
				if (mouseEvent != null)
				{
					Module1.nb(mouseEvent);
					Module1.delete((void*) mouseEvent);
				}
				m_mouseEvent = null;
			}
#endif
		}

		public void Dispose () {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

/*
 * Provides a CAD view backed by a WPF grid and mirrors its title, icon, focus and close-blocking
 * state to an optional host desktop, keyed by the view's container tag. The grid is a
 * DesktopViewGrid. Once loaded, it hooks the window's message processing so the 3D area receives
 * arrow and character keys. It also refocuses itself on right-clicks and moves focus out of a
 * focused text box when focus goes to certain elements. The first request for the grid tells the
 * host the view was created, unless the view is a popup; popups put their title on the parent
 * window instead.
 */
using MineLia;
using MineLia.Util;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace MainWindowInitializer
{
   public class CadDesktopView : IDesktopView, ICanvasCacheContainer
   {
      public IHostDesktop HostDesktop { get; set; }
      public bool IsDefaultWidgetBlockingType { get; set; }

      string m_containerTag;
      string m_icon;
      string m_title;
      /// <summary>
      /// Created eagerly so the constructor can add rows and a style; Connect can later swap in
      /// another grid, but the rows, style and listeners set up here stay on this one.
      /// </summary>
      Grid m_grid = new DesktopViewGrid();
      CanvasCache m_canvasCache;
      bool m_blockingClose = true;
      /// <summary>
      /// Guards the one-time ViewCreated notification in GetMainGrid.
      /// </summary>
      bool m_firstTimeQueried = true;
      public bool FullWindowMode     { get; set; }
      public bool IsPopup            { get; set; }

      public CadDesktopView(string viewID, IHostDesktop hostDesktop=null)
      {
         // The first row sizes to its content and the second takes all remaining height.
         m_grid.RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});
         m_grid.RowDefinitions.Add(new RowDefinition{Height = new GridLength(1, GridUnitType.Star) });
         // FindResource throws if no "SettingsPanel" resource is reachable from the grid, so
         // construction depends on that resource existing.
         m_grid.Style = (Style)m_grid.FindResource("SettingsPanel");

         m_containerTag = viewID;
         HostDesktop = hostDesktop;
         // Must come after m_containerTag is assigned, because addListeners decides by the tag.
         addListeners();
      }

      public bool IsFocus
      {
         get
         {
            return m_grid.IsFocused;
         }
      }

      /// <summary>
      /// Asks the host to show the container with this view's tag, then focuses the grid; without a
      /// host only the focus call runs.
      /// </summary>
      public void doSetFocus()
      {
         if (HostDesktop != null) HostDesktop.ShowView(m_containerTag);
         m_grid.Focus();
      }

      public string GetViewContainerTag()
      {
         return m_containerTag;
      }

      public void SetIcon(string image)
      {
         m_icon = image;

         if (HostDesktop != null) HostDesktop.SetIcon(m_containerTag, image);
      }

      public void SetTitle(string title)
      {
         m_title = title;

         // For popups the title goes to the Window that directly parents the grid and the host is
         // not told; if the parent is not a Window the title is only kept in m_title.
         if (IsPopup)
         {
            if (m_grid != null)
            {
               var window = m_grid.Parent as Window;
               if (window != null)
               {
                  window.Title = title;
               }
            }
         }
         else if (HostDesktop != null) HostDesktop.SetTitle(m_containerTag, title);
      }

      public void SetDescription(string description)
      {
      }

      public Grid GetMainGrid()
      {
         // Only the first request for a non-popup view notifies the host. A request while IsPopup
         // is true leaves the flag set, so a later request after IsPopup is cleared would still
         // notify once.
         if (m_firstTimeQueried && !IsPopup)
         {
            m_firstTimeQueried = false;
            if (HostDesktop != null) HostDesktop.ViewCreated(m_containerTag);
         }
         return m_grid;
      }

      public bool IsViewHidden()
      {
         return !m_grid.IsVisible;
      }

      public bool IsViewVisible()
      {
         return m_grid.IsVisible;
      }

      /// <summary>
      /// Replaces the grid without carrying over the rows, style or IsEnabledChanged listener
      /// attached to the previous grid.
      /// </summary>
      public void Connect(Grid grid)
      {
         m_grid = grid;
      }

      private void addListeners()
      {
         // Only the view tagged "modeltree" reports enabled-state changes to the host.
         if (m_containerTag == "modeltree")
            m_grid.IsEnabledChanged += ModelBuilderEnabledStateChanged;
      }

      private void ModelBuilderEnabledStateChanged(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
      {
         // IsEnabled is a bool property, so both casts of OldValue and NewValue hold.
         if (HostDesktop != null) HostDesktop.ModelBuilderEnableChanged((bool)e.OldValue, (bool)e.NewValue);
      }

      /// <summary>
      /// forceFocusToTopGrid is ignored; both overloads just focus the grid.
      /// </summary>
      public void SetFocus(bool forceFocusToTopGrid)
      {
         SetFocus();
      }

      public void SetFocus()
      {
         m_grid.Focus();
      }

      public void SetBlockingClose(bool blockingClose)
      {
         m_blockingClose = blockingClose;
         if (HostDesktop != null) HostDesktop.SetBlockingClose(m_containerTag, blockingClose);
      }

        /// <summary>
        /// Created on first request and the same instance returned afterwards.
        /// </summary>
        public CanvasCache GetCanvasCache()
        {
            if (m_canvasCache == null)
                m_canvasCache = new CanvasCache();
            return m_canvasCache;
        }

        public bool BlockingClosing()
        {
            return m_blockingClose;
        }

        public bool GetCanHide()
        {
            return false;
        }

        public bool ViewExists()
        {
            return true;
        }
        public void SetDisableCloseWhileBlocked(bool disableCloseWhileBlocked)
        {
        }

    }

    /// <summary>
    /// Grid used by every CadDesktopView; its handlers are wired in the constructor and act on
    /// keyboard focus and dialog-key routing.
    /// </summary>
    public class DesktopViewGrid : Grid
    {
        // helper code for not stealing WASD and space keys, but still changing the keyboard focus

        private const uint DLGC_Arrows = 1;
        /// <summary>
        /// Bits OR-ed into the WM_GETDLGCODE reply: arrows 1, has-set-selection 8 and chars 128,
        /// giving 1 | 8 | 128 = 137.
        /// </summary>
        private const uint DLGC_HasSetSelection = 8;
        private const uint DLGC_Chars = 128;

        private const uint WM_GetDlgCode = 0x0087;  //135

        /// <summary>
        /// Tried in the order up, down, left, right; the first direction in which focus can move
        /// wins.
        /// </summary>
        private static readonly TraversalRequest[] TraversalRequests = new[] 
            {
                new TraversalRequest(FocusNavigationDirection.Up),
                new TraversalRequest(FocusNavigationDirection.Down),
                new TraversalRequest(FocusNavigationDirection.Left),
                new TraversalRequest(FocusNavigationDirection.Right)
            };

        private CadDesktopView _cadDesktopView;

        public CadDesktopView CadDesktopView
        {
            get { return _cadDesktopView; }
            set { _cadDesktopView = value; }
        }

        public DesktopViewGrid()
        {
            // The hook is added on Loaded because PresentationSource.FromVisual only finds a
            // source once the grid is part of a window.
            this.Loaded += this.DesktopViewGrid_Loaded;
            this.LostKeyboardFocus += this.DesktopViewGrid_LostKeyboardFocus;
            this.PreviewMouseRightButtonDown += this.DesktopViewGrid_PreviewMouseRightButtonDown;
        }

        /// <summary>
        /// Helper code that forces you to focus if you press the right button in the 3d window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DesktopViewGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    string type = sender.GetType().FullName;
                    // Compares exact type names, so only a sender whose runtime type is
                    // DesktopViewGrid itself, not a subclass, takes focus; any exception is
                    // swallowed.
                    if (type == typeof(DesktopViewGrid).FullName)
                    {
                        this.Focus();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }


        /// <summary>
        /// Lazy depth-first walk of the visual tree: each child matching T is yielded before its
        /// own descendants, and a null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildrenByType<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject != null)
            {
                var childrenCount = VisualTreeHelper.GetChildrenCount(dependencyObject);
                for (var i = 0; i < childrenCount; i++)
                {
                    var dependencyObjectAtIndex = VisualTreeHelper.GetChild(dependencyObject, i);
                    if (dependencyObjectAtIndex != null)
                    {
                        if (dependencyObjectAtIndex is T)
                        {
                            yield return (T)dependencyObjectAtIndex;
                        }
                        foreach (var childOfChild in FindVisualChildrenByType<T>(dependencyObjectAtIndex))
                        {
                            yield return childOfChild;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Traversing the content of the tab header to find the text box returns the keyboard focus to it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DesktopViewGrid_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Continues only when the new focus is null, is a type whose full name starts with
                // "Rennetor" or with the Grid type's full name, or is DesktopViewGrid; focus
                // moving to any other element is left alone.
                if (e.NewFocus != null &&
                    !e.NewFocus.GetType().FullName.StartsWith("Rennetor") &&
                    !e.NewFocus.GetType().FullName.StartsWith(typeof(System.Windows.Controls.Grid).FullName) &&
                    e.NewFocus.GetType().FullName != typeof(DesktopViewGrid).FullName)
                {
                    return;
                }

                var grid = sender as Grid;

                if (grid != null)
                {
                        // Searches this grid's own descendants, not the sender's. Only the first
                        // focused TextBox is handled, and its four directions are tried until one
                        // MoveFocus succeeds.
                        foreach (var tb in FindVisualChildrenByType<TextBox>(this))
                        {
                            if (tb.IsFocused)
                            {
                                foreach (var traversalRequest in TraversalRequests)
                                {
                                    if (tb.MoveFocus(traversalRequest))
                                        break;
                                }
                                break;
                            }
                        }
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void DesktopViewGrid_Loaded(object sender, RoutedEventArgs e)
      {
         // The as-cast yields null when the grid is not hosted in an HwndSource, and then no hook
         // is added.
         HwndSource hwnd = PresentationSource.FromVisual(this) as HwndSource;
         if (hwnd != null)
         {
            hwnd.AddHook(new HwndSourceHook(VisualChildHwndSourceHook));
         }
      }
      
      // The hook method for forcing child control to accept keystrokes instead of traversing the control child.
      static IntPtr VisualChildHwndSourceHook(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
      {
         // Every WM_GETDLGCODE reaching this window's source is answered with 137 and marked
         // handled, not only those aimed at this grid. Other messages return zero with handled
         // left unchanged.
         if (msg == WM_GetDlgCode)
         {
            // Intercept DLGC_ bit set and force WM_GETDLGCODE to equal
            // DLGC_WANTARROWS | DLGC_HASSETSL | DLGC_WANTCHARS.
            handled = true;
            return new IntPtr(DLGC_Arrows | DLGC_HasSetSelection | DLGC_Chars);
         }
         return IntPtr.Zero;
      }
   }
}

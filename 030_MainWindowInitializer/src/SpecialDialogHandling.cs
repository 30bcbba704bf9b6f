/*
 * Shows a WPF window's content inside the host desktop as a dialog, rather than as a separate
 * window. ShowDialog hooks Loaded and IsEnabledChanged on the content, then passes the host
 * wrapper the content's view contract, an optional icon path, the title and an error-dialog flag.
 * After that it closes the helper window. When the content loads, buttons and text boxes are
 * restyled and wired according to cancel flags, button names and the parent window's type name.
 * Cancel and OK clicks ask the host to close the dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using MineLia;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Shell;

// =========================================================
// Handles special dialog handling.
// =========================================================
namespace MainWindowInitializer
{
  class SpecialDialogHandling
  {
    HostDesktopCommunicator HostDesktopCommunicator { get; set; }
    public SpecialDialogHandling(HostDesktopCommunicator hostDesktopCommunicator)
    {
      HostDesktopCommunicator = hostDesktopCommunicator;
    }
    public void ShowDialog(Window window)
    {
      // An exception anywhere in this setup is swallowed, so window.Close below still runs.
      try
      {
        var windowContent = window.Content as FrameworkElement;
        // The below events have to be registered as early as possible 
        // since the HostDesktop can do different calls before actual layout 
        // processing.
        windowContent.Loaded += DialogWindowContent_Loaded;
        windowContent.IsEnabledChanged += DialogWindowContent_IsEnabledChanged;
        // The log window is only error dialogs.
        Boolean wasLogWindow = false;
        // The match uses the runtime type's simple name, so a class named "SettingsErrorDialog"
        // sets the flag.
        if (window.GetType().Name.EndsWith("ErrorDialog"))
          wasLogWindow = true;

        // If the icon file is missing, iconPath stays null and the host receives null.
        string iconPath = null;
        var location = Path.Combine(MineLia.ExternalBridge.GetIconsRoot(),
                                    "rennetor_small.png");
        if (File.Exists(location))
          iconPath = location;
        HostDesktopCommunicator.HostDesktopWrapper.ShowWindowGridAsDialog(
                      windowContent.ViewHandleContract(), 
                      iconPath, 
                      window.Title,
                      wasLogWindow);
      }
      catch (Exception)
      {
      }

      // Close the helper window. The window 
      // must not be active in desktop host operations.
      window.Close();
    }

    public void DialogWindowContent_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Only a change to disabled notifies the host; re-enabling the content sends nothing.
      if (!(bool)e.NewValue)
      {
        HostDesktopCommunicator.HostDesktopWrapper.DialogContentDisabled();
      }
    }

    private void DialogWindowContent_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      var argSender = sender as FrameworkElement;

      // Check to see if sender is a FrameworkElement.
      if (argSender != null)
      {
        var errorDialogWindow = false;
        Boolean logDialogWindow = false;
        // Both name checks are independent, and both stay false when the content's logical parent
        // is not a Window.
        var parentWindow = argSender.Parent as Window;
        if (parentWindow != null)
        {
          if (parentWindow.GetType().Name.EndsWith("ErrorDialog"))
            errorDialogWindow = true;
          if (parentWindow.GetType().Name.EndsWith("DialogViewWindow"))
            logDialogWindow = true;

        }
        IEnumerable<Button> childButtons = DesktopViewGrid.FindVisualChildrenByType<Button>(argSender);
        // Where is deferred, so each enumeration re-filters childButtons.
        IEnumerable<Button> childCancelButtons = childButtons.Where(b => b.IsCancel);
        Button cButton;
        Button cButtonImproved;
        IEnumerable<TextBox> childTextBoxes;

        // Look for Cancel buttons.
        foreach (var childCancelButton in childCancelButtons)
        {
          cButton = childCancelButton;
          // Only cancel buttons that are visible at load time get the close handler.
          if (cButton.IsVisible)
            cButton.Click += DialogContenCancelButtonClick;
        }

        // Matches the exact Name "OKButton". FindResource throws if "ConnectButton" cannot be
        // resolved from the button's scope.
        IEnumerable<Button> okButtonList = childButtons.Where(b => b.Name == "OKButton");
        foreach (var thisButton in okButtonList)
        {
          cButtonImproved = thisButton;
          cButtonImproved.MaxHeight = 30;
          cButtonImproved.Style = (Style)cButtonImproved.FindResource("ConnectButton");
          cButtonImproved.Click += ErrorDialogOkButtonClick;
          argSender.UpdateLayout();
        }

        if (errorDialogWindow)
        {
          // For error dialogs, the OK buttons are styled a second time, and every text box gets
          // "TextBoxStyle1".
          foreach (var thisButton in okButtonList)
          {
            cButtonImproved = thisButton;
            cButtonImproved.MaxHeight = 30;
            cButtonImproved.Style = (Style)cButtonImproved.FindResource("ConnectButton");
            argSender.UpdateLayout();
          }
          childTextBoxes = DesktopViewGrid.FindVisualChildrenByType<TextBox>(argSender);
          foreach (var childtextBox in childTextBoxes)
          {
            childtextBox.Style = (Style)childtextBox.FindResource("TextBoxStyle1");
          }
        }

        if (logDialogWindow)
        {
          // A "DialogViewWindow" parent makes the content itself use the "DialogPanel" style.
          argSender.Style = (Style)argSender.FindResource("DialogPanel");
        }
        argSender.UpdateLayout();
      }
    }
    private void DialogContenCancelButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
      // The host closes its dialog first; then the owning WPF window, if found, is closed, and any
      // exception from that is ignored.
      HostDesktopCommunicator.HostDesktopWrapper.CloseDialogWindow();
      Button senderCloseButton = sender as Button;
      try
      {
        var parent = GetFirstParentWindow(senderCloseButton);
        if (parent != null)
          parent.Close();
      }
      catch (Exception)
      {
      }
    }
    /// <summary>
    /// Walks up the logical tree and returns the nearest Window ancestor, or null when the chain
    /// ends. For button → grid → window, the second step returns the window.
    /// </summary>
    private static Window GetFirstParentWindow(DependencyObject dependencyObject)
    {
      if (LogicalTreeHelper.GetParent(dependencyObject) == null)
        return null;
      var wnd = LogicalTreeHelper.GetParent(dependencyObject) as Window;
      if (wnd != null)
        return wnd;
      return GetFirstParentWindow(LogicalTreeHelper.GetParent(dependencyObject));
    }
    // OK button is implemented on host app side otherwise it brakes IxteTia GUI.
    private void ErrorDialogOkButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
      // Only Button senders reach the host, and, unlike the cancel handler, this one does not
      // close the WPF window.
      var btn = sender as Button;
      if (btn != null)
      {
        HostDesktopCommunicator.HostDesktopWrapper.CloseDialogWindow();
      }
    }
  }
}

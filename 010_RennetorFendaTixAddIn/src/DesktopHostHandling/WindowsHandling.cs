/*
 * Shows add-in supplied UI as modal WPF dialogs and keeps the open ones in a shared static list so
 * that other calls can close them. ShowWindowGridAsDialog turns a native handle contract into a
 * FrameworkElement and wraps it in a new Window. It then registers the window and blocks in
 * ShowDialog, and the Closing handler removes the window from the list again. The list works as a
 * stack: CloseDialogWindow and DialogContentDisabled act on the window added most recently, and
 * CloseAllDialogs closes every registered one.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Media.Imaging;

	public class WindowsHandling
	{
		public static bool DialogsNeedToBeHandledInDefaultDomain = false;
		public static bool ErrorDialogsNeedToBeHandledInDefaultDomain = false;
		private static object dialogWindows;
		/// <summary>
		/// Created on first access; its last entry is the most recently opened dialog that has not
		/// yet started closing.
		/// </summary>
		private static List<Window> DialogWindows { get { return (List<Window>)(dialogWindows ?? (dialogWindows = new List<Window>())); } }

		public static FrameworkElement GetFrameworkElement(INativeHandleContract nativeHandleContract)
		{
			// Wraps a UI handle passed across the add-in pipeline so that it can be hosted as WPF
			// content in this domain.
			return FrameworkElementAdapters.ContractToViewAdapter(nativeHandleContract);
		}

		public static void ShowWindowGridAsDialog(INativeHandleContract gridNativeHandleContract, string icon = null, string title = null, bool isErrorDialog = false)
		{
			Trace.WriteLine($"ShowWindowAsDialog with grid in domain {AppDomain.CurrentDomain.FriendlyName}");
			Window window = null;
			try
			{
				window = new Window();
				if (icon != null)
				{
					BitmapImage iconImage = new BitmapImage();
					iconImage.BeginInit();
					iconImage.UriSource = new Uri(icon, UriKind.RelativeOrAbsolute);
					iconImage.EndInit();
					window.Icon = iconImage;
				}

				if (title != null)
				{
					window.Title = title;
				}

				// The window is registered before ShowDialog because ShowDialog blocks until the
				// window closes, and by then window_Closing has already removed it.
				DialogWindows.Add(window);

				FrameworkElement element = GetFrameworkElement(gridNativeHandleContract);

				// The window's final size is set once this content first loads; see
				// frameworkElement_Loaded.
				element.Loaded += frameworkElement_Loaded;

				window.WindowStyle = WindowStyle.SingleBorderWindow;
				window.MinWidth = 300;
				window.Padding = new Thickness(0);
				if (isErrorDialog)
				{
					window.Margin = new Thickness(6);
					window.MaxWidth = 1000;
					window.MaxHeight = 750;
					window.MinWidth = 390;
					window.MinHeight = 180;

				}
				else
				{
					window.Margin = new Thickness(0);
				}

				window.SizeToContent = SizeToContent.WidthAndHeight;
				window.ResizeMode = ResizeMode.NoResize;
				window.Closing += window_Closing;
				window.Content = element;
				window.ShowDialog();
			}
			catch (Exception ex)
			{
				// This keeps the list from holding a window that never showed. If the Window
				// constructor itself threw, window is null and nothing is removed.
				DialogWindows.Remove(window);
				Trace.WriteLine(ex);
			}
		}

		static private void frameworkElement_Loaded(object sender, RoutedEventArgs e)
		{
			FrameworkElement frameworkElement = sender as FrameworkElement;
			if (frameworkElement != null)
			{
				Window window = frameworkElement.Parent as Window;

				if (window != null)
				{
					// Turns off auto sizing and pads the content size to make room for the window
					// chrome. For example, content of 400 by 300 gives a window 420 wide and 340
					// high.
					window.SizeToContent = SizeToContent.Manual;
					window.Height = frameworkElement.ActualHeight + 40;
					window.Width = frameworkElement.ActualWidth + 20;
					window.UpdateLayout();
				}
			}
		}

		private static void window_Closing(object sender, CancelEventArgs e)
		{
			Window window = sender as Window;
			if (window != null && DialogWindows.Contains(window))
			{
				DialogWindows.Remove(window);
			}
		}

		public static void CloseDialogWindow()
		{
			if (DialogWindows.Count > 0)
			{
				Window window = DialogWindows.Last();
				window.Close();
			}
		}

		public static void DialogContentDisabled()
		{
			if (DialogWindows.Count > 0)
			{
				Window lastWindow = DialogWindows.Last();

				// The top dialog is closed only when it has focus and accepts input; otherwise it
				// stays open.
				if (lastWindow.IsActive && lastWindow.IsEnabled)
				{
					lastWindow.Close();
				}
			}
		}

		public static void CloseAllDialogs()
		{
			if (DialogWindows.Count > 0)
			{
				// The list is copied first because each Close raises window_Closing, which removes
				// that window from the list being enumerated.
				Window[] windows = DialogWindows.ToArray();
				foreach (Window window in windows)
				{
					window.Close();
				}

			}
		}
	}
}

/*
 * Turns the platform-neutral dialog descriptions (question, file, directory, request, message)
 * into standard WPF, Win32 and Windows Forms dialogs, shows them modally and returns the user's
 * choice in a simple form. The question and license dialogs relabel standard MessageBox buttons
 * through the static CustomDialogOptions. Labels are stored first, then BeginHook is called, then
 * the box is shown, and EndHook runs in a finally block. Those labels are static fields shared by
 * every caller. The file and directory dialogs return null when the user does not confirm.
 */
using System;
using System.IO;
using System.Windows;
using System.Drawing;

using Microsoft.Win32;

using Rennetor.Util;
using Rennetor.NData;


namespace IxteTia.Util
{
  public class DialogUtil
  {
    // Convert from Rennetor.NData.NQuestionDialog to System.Windows.MessageBox and show the dialog.
    public static MessageBoxResult ShowQuestionDialog(NQuestionDialog question, Window owner = null)
    {
      string title = question.Title;
      string text = question.Question;

      // OKCancel remains the fallback when GetButton returns a value not matched below.
      MessageBoxButton mbbTranslate = MessageBoxButton.OKCancel;

      // Set Dialog buttons
      switch (question.GetButton())
      {
        case NQuestionDialog.Button.OK_CANCEL:
          mbbTranslate = MessageBoxButton.OKCancel;
          break;
        case NQuestionDialog.Button.YES_NO:
          mbbTranslate = MessageBoxButton.YesNo;
          break;
        case NQuestionDialog.Button.YES_NO_CANCEL:
          mbbTranslate = MessageBoxButton.YesNoCancel;
          break;
        case NQuestionDialog.Button.Custom:
          // Custom dialogs reuse the standard button sets and only change their captions. Exactly
          // three names map onto Yes/No/Cancel, and any other count maps onto Yes/No using the
          // first two descriptions, so ButtonDescriptions needs at least two entries.
          if (question.ButtonNames.Length == 3)
          {
            mbbTranslate = MessageBoxButton.YesNoCancel;
            CustomDialogOptions.Yes = question.ButtonDescriptions[0];
            CustomDialogOptions.No = question.ButtonDescriptions[1];
            CustomDialogOptions.Cancel = question.ButtonDescriptions[2];
          }
          else
          {
            mbbTranslate = MessageBoxButton.YesNo;
            CustomDialogOptions.Yes = question.ButtonDescriptions[0];
            CustomDialogOptions.No = question.ButtonDescriptions[1];
          }
          break;
        default:
          break;
      }

      // Set Icon
      MessageBoxImage warning;
      switch (question.GetIcon())
      {
        case NQuestionDialog.DlgImage.ERROR:
          warning = MessageBoxImage.Hand;
          break;
        case NQuestionDialog.DlgImage.INFORMATION:
          warning = MessageBoxImage.Asterisk;
          break;
        case NQuestionDialog.DlgImage.QUESTION:
          warning = MessageBoxImage.Question;
          break;
        case NQuestionDialog.DlgImage.WARNING:
          warning = MessageBoxImage.Exclamation;
          break;
        default:
          // Default Icon
          warning = MessageBoxImage.Question;
          break;
      }

      // Set the default answer
      MessageBoxResult defaultButton = MessageBoxResult.Cancel;
      // Custom results map by position: CUSTOM1 to Yes and CUSTOM2 to No. CUSTOM3 maps to No in a
      // two-button dialog, which has no Cancel. Unmatched values keep Cancel.
      switch (question.GetDefaultAnswer())
      {
        case NQuestionDialog.Result.CANCEL:
          defaultButton = MessageBoxResult.Cancel;
          break;
        case NQuestionDialog.Result.NO:
          defaultButton = MessageBoxResult.No;
          break;
        case NQuestionDialog.Result.OK:
          defaultButton = MessageBoxResult.OK;
          break;
        case NQuestionDialog.Result.YES:
          defaultButton = MessageBoxResult.Yes;
          break;
        case NQuestionDialog.Result.CUSTOM1:
          defaultButton = MessageBoxResult.Yes;
          break;
        case NQuestionDialog.Result.CUSTOM2:
          defaultButton = MessageBoxResult.No;
          break;
        case NQuestionDialog.Result.CUSTOM3:
          if (question.ButtonNames.Length == 2)
          {
            defaultButton = MessageBoxResult.No;
          }
          else
          {
            // The default for 3rd custom button and later is Cancel
            defaultButton = MessageBoxResult.Cancel;
          }
          break;
        default:
          break;
      }

      MessageBoxOptions mbo = MessageBoxOptions.None;

      try
      {
        // EndHook sits in the finally block, so it is paired with BeginHook even when Show throws.
        if (question.IsCustomDialog())
          CustomDialogOptions.BeginHook();
        return MessageBox.Show(text, title, mbbTranslate, warning, defaultButton, mbo);
      }
      finally
      {
        if(question.IsCustomDialog())
          CustomDialogOptions.EndHook();
      }
    }

    public static string ShowFileDialog(NFileDialog nFileDialog, Window owner)
    {
      // Stays null unless the user confirms, so a null result means the dialog was cancelled.
      string path = null;

      string title = nFileDialog.Title;
      string startLocation = nFileDialog.StartLocation;
      string filter = nFileDialog.GetFilter();
      NFileDialog.Type operationType = nFileDialog.GetOperationType();

      bool prompt = true;

      switch (operationType)
      {
        case NFileDialog.Type.Open:
        {
          OpenFileDialog ofd = new OpenFileDialog();
          ofd.Title = title;
          ofd.Multiselect = false;
          ofd.AddExtension = prompt;
          ofd.Filter = filter;
          // The WPF file dialog counts filters from 1, so the model's index is shifted by one and
          // index 0 selects the first filter.
          ofd.FilterIndex = nFileDialog.FilterIndex + 1;
          // A directory start location opens in that directory, and an existing file opens in its
          // folder. Anything else leaves the dialog's own default.
          if (System.IO.Directory.Exists(startLocation))
          {
            ofd.InitialDirectory = System.IO.Path.GetFullPath(startLocation);
          }
          else if (System.IO.File.Exists(startLocation))
          {
            ofd.InitialDirectory = System.IO.Path.GetDirectoryName(startLocation);
          }
          bool? showResult = null;
          if(owner != null)
            showResult = ofd.ShowDialog(owner);
          else
            showResult = ofd.ShowDialog();
          if(showResult == true)
            path = ofd.FileName;
          break;
        }
        case NFileDialog.Type.Save:
        case NFileDialog.Type.SaveAndOverwrite:
        {
          SaveFileDialog sfd = new SaveFileDialog();
          sfd.Title = title;
          sfd.AddExtension = prompt;
          sfd.Filter = filter;
          if (System.IO.Directory.Exists(startLocation))
          {
            sfd.InitialDirectory = System.IO.Path.GetFullPath(startLocation);
          }
          else if ((System.IO.File.Exists(startLocation))
            || System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(startLocation)))
          {
            sfd.FileName = System.IO.Path.GetFileName(startLocation);
            sfd.InitialDirectory = System.IO.Path.GetDirectoryName(startLocation);
          }
          // When no name was seeded, for example when the start location is a folder, "Untitled"
          // is offered.
          if ("" == sfd.FileName)
          {
            sfd.FileName = "Untitled";
          }
          // SaveAndOverwrite turns off the overwrite confirmation, while plain Save keeps it.
          sfd.OverwritePrompt = operationType == NFileDialog.Type.SaveAndOverwrite ? false : true;
          bool? showResult = null;
          if(owner != null)
            showResult = sfd.ShowDialog(owner);
          else
            showResult = sfd.ShowDialog();
          if(showResult == true)
            path = sfd.FileName;
          break;
        }
        default:
          // Only Open, Save and SaveAndOverwrite are handled.
          throw new CsException("Unknown NFileDialog type.");
      }

      return path;
    }

    public static string ShowDirectoryDialog(NDirectoryDialog nDirectoryDialog, Window owner)
    {
      string result = null;

      string title = nDirectoryDialog.Title;
      string description = nDirectoryDialog.Description;
      // FolderBrowserDialog shows a single description, so title and description are merged:
      // "Export" and "Pick a folder" give "Export:\nPick a folder". If either part is empty, the
      // other is used alone.
      string dialogDescription = title;
      if (description.Length > 0)
      {
        if (dialogDescription.Length > 0)
        {
          dialogDescription += ":\n";
        }
        dialogDescription += description;
      }

      System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
      dlg.ShowNewFolderButton = true;
      dlg.Description = dialogDescription;
      dlg.SelectedPath = nDirectoryDialog.StartLocation;
      System.Windows.Forms.DialogResult showResult;
      if(owner != null)
        showResult = dlg.ShowDialog(new Wpf32Window(owner));
      else
        showResult = dlg.ShowDialog();
      // Any result other than OK returns null.
      if (showResult == System.Windows.Forms.DialogResult.OK)
        result = dlg.SelectedPath;

      return result;
    }

    public static string ShowRequestDialog(NRequestDialog nRequestDialog, Window owner)
    {
      // Answer is read after the modal window closes. What it holds after a cancel is decided by
      // RequestViewWindow.
      RequestViewWindow rvw = new RequestViewWindow(owner, nRequestDialog.Title, nRequestDialog.Question,
        nRequestDialog.DefaultString);
      rvw.ShowDialog();
      return rvw.Answer;
    }

    public static void ShowMessageDialog(NMessageDialog nMessageDialog, Window owner)
    {
      MessageBox.Show(owner, nMessageDialog.Message, nMessageDialog.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
    }

    public static void ShowLicenseExpiredDialog(string url)
    {
      string title = FlLocale.getString("RENNETOR_Error", true);
      string text = FlLocale.getString("Your_license_has_expired_Further_information_is_available_by_clicking_Go_to_Web_Page");
      // Yes and No receive localized captions before the hook is installed, and the Yes button is
      // also the default.
      CustomDialogOptions.Yes = FlLocale.getString("Go_to_web_page", true);
      CustomDialogOptions.No = FlLocale.getString("Cancel", true);
      MessageBoxResult result;
      try
      {
        CustomDialogOptions.BeginHook();
        result = MessageBox.Show(text, title, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.Yes, MessageBoxOptions.None);
      }
      finally
      {
        CustomDialogOptions.EndHook();
      }
      // Only the relabelled Yes button opens the URL, which is handed to Process.Start.
      if (result == MessageBoxResult.Yes)
        System.Diagnostics.Process.Start(url);
    }
  }
}

/*
 * Shows one non-view dialog and turns the user's answer into a response object for the caller to
 * send back. Message, error, question, request, file and directory dialogs are told apart by their
 * runtime type. When XPlayer.XModality is set, no window opens for question, request, file or
 * directory dialogs; the answer comes from X instead. A missing answer yields a response that
 * carries an exception.
 */
using System;
using System.Windows;

using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Util;

using IxteTia.Util;
using IxteTia.XFiles;

namespace IxteTia.Bridge
{
    /// <summary>
    /// Holds the dialog to show, the window that owns it, and the main window whose view shows
    /// error dialogs.
    /// </summary>
    public class BridgeDialog
    {
        private readonly NDialog dialog;
        private readonly Window owner;
        private readonly MainWindow mainWindow;

        public BridgeDialog(NDialog dialog, MainWindow mainWindow, Window owner)
        {
            this.dialog = dialog;
            this.mainWindow = mainWindow;
            this.owner = owner;
        }

        public IBridgeDialogResponse ShowDialog()
        {
            // Dialog views never reach this point from BridgeCommonDialogManager, which returns
            // early for them, so a dialog view here is treated as unknown.
            if (dialog == null || dialog is NDialogView)
            {
                throw new CsException("Unknown NDialog type.");
            }

            if (dialog is NMessageDialog)
            {
                DialogUtil.ShowMessageDialog((NMessageDialog)dialog, owner);
                return new EmptyDialogResponse();
            }
            else if (dialog is NErrorDialog)
            {
                NErrorDialog nErrorDialog = (NErrorDialog)dialog;
                // The client's exception data is rebuilt as an exception so that the error dialog
                // can display it.
                ErrorDialog errorDialog = new ErrorDialog(Communication.Communication.CommandUtil.createException(nErrorDialog.Exception));
                errorDialog.MainWindow = this.mainWindow;
                errorDialog.Owner = owner;
                this.mainWindow.MainView.ShowDialog(errorDialog);
                return new EmptyDialogResponse();
            }
            else if (dialog is NQuestionDialog)
            {
                NQuestionDialog questionDialog = dialog as NQuestionDialog;

                MessageBoxResult answer = MessageBoxResult.None;

                // toggle modality
                if (XPlayer.XModality)
                {
                    // Upper-casing makes every comparison below case-insensitive, so "yes" and
                    // "Yes" both give MessageBoxResult.Yes.
                    string xCommandAnswer = X.GetAutoAnswer().ToUpper();

                    // The response still carries the dialog's escape answer, so the client gets an
                    // answer before the caller throws the attached exception.
                    if (xCommandAnswer.Equals("MISSINGAUTOANSWER"))
                    {
                        CsException exception = new CsException("#AutoAnswer X-command missing.");
                        exception.AddParameterPair("#Dialog title", questionDialog.Title);
                        exception.AddParameterPair("#Question", questionDialog.Question);
                        return new QuestionDialogResponse(questionDialog.EscapeAnswer, exception);
                    }
                    else if (xCommandAnswer.Equals("YES"))
                    {
                        answer = MessageBoxResult.Yes;
                    }
                    else if (xCommandAnswer.Equals("NO"))
                    {
                        answer = MessageBoxResult.No;
                    }
                    else if (xCommandAnswer.Equals("OK"))
                    {
                        answer = MessageBoxResult.OK;
                    }
                    else if (xCommandAnswer.Equals("CANCEL"))
                    {
                        answer = MessageBoxResult.Cancel;
                    }
                    else if (questionDialog.IsCustomDialog())
                    {
                        MessageBoxResult[] results = new MessageBoxResult[] {
                            MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
                        for (int i = 0; i < questionDialog.ButtonNames.Length; i++)
                        {
                            if (questionDialog.ButtonNames[i].ToUpper().Equals(xCommandAnswer))
                            {
                                answer = results[i];
                            }
                        }
                    }
                }
                else
                {
                    answer = DialogUtil.ShowQuestionDialog((NQuestionDialog)dialog, owner);
                }

                // The answer's name, such as "Yes" or "None", is sent as is; for custom dialogs it
                // is first mapped back through GetCustomResult.
                string result = answer.ToString();
                if (questionDialog.IsCustomDialog())
                {
                    result = questionDialog.GetCustomResult(result);
                }

                return new QuestionDialogResponse(result);
            }
            else if (dialog is NRequestDialog)
            {
                string requestResult;
                if (XPlayer.XModality)
                {
                    requestResult = X.GetRequestAutoAnswer();
                    // This literal is how X reports that no request answer was set; any other
                    // value, the empty string included, is used as the answer.
                    if (requestResult.Equals("MISSINGREQUESTAUTOANSWER"))
                    {
                        CsException exception = new CsException("#RequestAutoAnswer X-command missing.");
                        return new RequestDialogResponse(exception);
                    }
                }
                else
                {
                    NRequestDialog requestDialog = dialog as NRequestDialog;
                    requestResult = DialogUtil.ShowRequestDialog(requestDialog, owner);
                }

                return new RequestDialogResponse(requestResult);
            }
            else if (dialog is NFileDialog)
            {
                string fileResponse;
                if (XPlayer.XModality)
                {
                    // File and directory dialogs share the same X file chooser answer and the same
                    // missing-answer marker.
                    fileResponse = X.GetFileChooserResponse();
                    if (fileResponse.Equals("MISSINGFILECHOOSERRESPONSE"))
                    {
                        CsException exception = new CsException("#FileChooser X-command for specifying file path missing.");
                        return new FileDialogResponse(exception);
                    }
                }
                else
                {
                    fileResponse = DialogUtil.ShowFileDialog((NFileDialog)dialog, owner);
                }

                return new FileDialogResponse(fileResponse);
            }
            else if (dialog is NDirectoryDialog)
            {
                string directoryResponse;
                if (XPlayer.XModality)
                {
                    directoryResponse = X.GetFileChooserResponse();
                    if (directoryResponse.Equals("MISSINGFILECHOOSERRESPONSE"))
                    {
                        CsException exception = new CsException("#FileChooser X-command for specifying directory path missing.");
                        return new DirectoryDialogResponse(exception);
                    }
                }
                else
                {
                    directoryResponse = DialogUtil.ShowDirectoryDialog((NDirectoryDialog)dialog, owner);
                }

                return new DirectoryDialogResponse(directoryResponse);
            }

            // Reached only by dialog types that none of the branches above recognise.
            throw new ArgumentException("Unknown NDialog type.");
        }
    }
}

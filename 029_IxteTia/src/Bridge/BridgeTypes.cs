/*
 * Response objects that each dialog kind returns after it is shown; each one builds the
 * DialogResponseCommand sent back to the client and can carry an exception for the caller to throw
 * after sending.
 */
using System;
using System.Windows;

namespace IxteTia.Bridge
{
    /// <summary> 
    /// This is a response for dialogs that do not trigger any callback on the client
    /// after they are dismissed. Examples: NMessageDialog.
    /// </summary>
    public class EmptyDialogResponse : IBridgeDialogResponse
    {
        public DialogResponseCommand GetResponseCommand(MainWindow mainWindow)
        {
            return new DialogResponseCommand(mainWindow, "EmptyResponse", null);
        }

        public Exception GetException()
        {
            return null;
        }
    }

    /// <summary> 
    /// This is a response for NRequestDialog.
    /// </summary>
    public class RequestDialogResponse : IBridgeDialogResponse
    {
        /// <summary>
        /// Sent in place of a request answer to mean the request was cancelled.
        /// </summary>
        private const string CANCEL_MARKER = "CANCELED";

        private readonly string result;
        private readonly Exception exception;

        public RequestDialogResponse(string result)
        {
            this.result = result;
        }

        public RequestDialogResponse(Exception exception)
        {
            this.exception = exception;
        }

        public DialogResponseCommand GetResponseCommand(MainWindow mainWindow)
        {
            string result = this.result;
            // A null answer becomes "CANCELED". An answer that begins with the marker gets a '#'
            // inserted after it: "CANCELEDx" becomes "CANCELED#x" and "CANCELED" becomes
            // "CANCELED#", so typed text stays distinct from a real cancel.
            if (result == null)
            {
                result = CANCEL_MARKER;
            }
            else if (result.StartsWith(CANCEL_MARKER))
            {
                result = CANCEL_MARKER + '#' + result.Substring(CANCEL_MARKER.Length);
            }
            return new DialogResponseCommand(mainWindow, "RequestResponse", result);
        }

        public Exception GetException()
        {
            return this.exception;
        }
    }

    /// <summary> 
    /// This is a response for NQuestionDialog.
    /// </summary>
    public class QuestionDialogResponse : IBridgeDialogResponse
    {
        private readonly Exception exception;
        private readonly string result = MessageBoxResult.Cancel.ToString();

        public QuestionDialogResponse(string result)
        {
            this.result = result;
        }

        /// <summary>
        /// Used when no answer could be obtained; the escape answer is sent so the client still
        /// receives a reply.
        /// </summary>
        public QuestionDialogResponse(string escapeAnswer, Exception exception)
        {
            this.result = escapeAnswer;
            this.exception = exception;
        }

        public DialogResponseCommand GetResponseCommand(MainWindow mainWindow)
        {
            return new DialogResponseCommand(mainWindow, "QuestionResponse", this.result);
        }

        public Exception GetException()
        {
            return this.exception;
        }
    }

    /// <summary>
    /// Response for file dialogs; after an exception the result is null, and that null is sent in
    /// the command.
    /// </summary>
    public class FileDialogResponse : IBridgeDialogResponse
    {
        private readonly string result;
        private readonly Exception exception;

        public FileDialogResponse(string result)
        {
            this.result = result;
        }

        public FileDialogResponse(Exception exception)
        {
            this.exception = exception;
        }

        public DialogResponseCommand GetResponseCommand(MainWindow mainWindow)
        {
            return new DialogResponseCommand(mainWindow, "FileResponse", this.result);
        }

        public Exception GetException()
        {
            return this.exception;
        }
    }

    /// <summary>
    /// Response for directory dialogs; it is built the same way as the file response and sent under
    /// "DirectoryResponse".
    /// </summary>
    public class DirectoryDialogResponse : IBridgeDialogResponse
    {
        private readonly string result;
        private readonly Exception exception;

        public DirectoryDialogResponse(string result)
        {
            this.result = result;
        }

        public DirectoryDialogResponse(Exception exception)
        {
            this.exception = exception;
        }

        public DialogResponseCommand GetResponseCommand(MainWindow mainWindow)
        {
            return new DialogResponseCommand(mainWindow,
                    "DirectoryResponse", this.result);
        }

        public Exception GetException()
        {
            return this.exception;
        }
    }
}

/*
 * Shows a message with two version lines, each built as label, colon, space, version, and offers a
 * link download; the title and button texts come from FlLocale.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

using Rennetor.Util;

namespace IxteTia {
    public partial class ClientUpdateDialog : System.Windows.Window {
        /// <summary>
        /// Starts empty and is replaced by the constructor's link, which may itself be null.
        /// </summary>
        private string downloadLink = "";

        public ClientUpdateDialog(string message, string link, string linkText, string clientVer, string clientVerText,
                                  string serverVer, string serverVerText) {
            this.downloadLink = link;
            this.InitializeComponent();
            this.Title = FlLocale.getString("RENNETOR_error");
            MessageLabel.Content = message;
            ClientVersion.Content = clientVerText + ": " + clientVer;
            ServerVersion.Content = serverVerText + ": " + serverVer;
            QuestionLabel.Content = linkText;
            DownloadButton.Content = FlLocale.getString("Download");
            CancelButton.Content = FlLocale.getString("Cancel");
        }

        private void CancelClick(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void DownloadClick(object sender, RoutedEventArgs e) {
            Uri uri;
            // The link is opened only if it parses as an absolute http or https URI; anything else
            // does nothing, including the empty default. The dialog stays open either way.
            if (Uri.TryCreate(downloadLink, UriKind.Absolute, out uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
                Process.Start(uri.AbsoluteUri);
            }
        }

    }
}

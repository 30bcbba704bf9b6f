/*
 * Dialog helpers with a settable localization. Error and info dialogs each come in two overloads,
 * one of which adds an extra message string, and every overload takes a notify-icon flag and
 * explicit notification text.
 */
namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IDialogUtils
    {
        ILocalization Localization { get; set; }

        void ShowErrorDialog(string errorMessage, bool displayNotifyIcon, string explicitNotificationText);

        void ShowErrorDialog(string errorMessage, string additionalMessage, bool displayNotifyIcon, string explicitNotificationText);

        void ShowInfoDialog(string title, string message, string additionalMessage, bool displayNotifyIcon, string explicitNotificationText);

        void ShowInfoDialog(string title, string message, bool displayNotifyIcon, string explicitNotificationText);
    }
}

/*
 * Status bar contract adding progress display, cancel-button setup and progress messages, plus
 * bulk updates from a status bar data object.
 */
using System;
using StatusBarData = MineLia.Data.StatusBarData;

namespace MineLia.Controls {
    public interface IStatusBar : Rennetor.Util.IStatusBarBase {
        void HideProgress(bool operationalCancelButton);
        void SetCancel(bool visible, bool enabled, String icon, String cancelTooltip, String progressTooltip);
        void ShowProgress(int work);
        void ProgressMessage(String message);
        void Update(StatusBarData statusBarData);
    }
}

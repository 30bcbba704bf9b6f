/*
 * Where progress is shown: nowhere, or a view, window, user window or widget.
 */
namespace Rennetor.NData
{
	public enum ProgressTarget
	{
		NONE,
		PROGRESS_VIEW,
		PROGRESS_WINDOW,
		USER_PROGRESS_WINDOW,
		PROGRESS_WIDGET
	}
}

/*
 * Contract an overrider supplies: a cancel-button handler and a current progress integer.
 */
namespace Rennetor.Util
{
public interface IStatusBarOverrider
{
	void CancelButtonClicked();
	int GetProgress();
}
} // namespace Rennetor.Util

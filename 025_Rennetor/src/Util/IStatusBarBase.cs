/*
 * Contract for a status bar base that accepts an IStatusBarOverrider through SetOverrider.
 */
namespace Rennetor.Util
{
    public interface IStatusBarBase
    {
    void SetOverrider(IStatusBarOverrider overrider);
    }
}

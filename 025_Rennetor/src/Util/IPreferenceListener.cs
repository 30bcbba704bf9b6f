/*
 * Callback contract notified when a named preference gets a new string value.
 */
namespace Rennetor.Util
{
public interface IPreferenceListener
{
    void PreferenceChange(string pref, string newValue);
}
}

/*
 * Three ways to start a session: new model from CAD document, Mph from CAD document, or Mph alone.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling
{
    public enum ModelLoadOption
    {
        NewModelFromCadDoc = 0,
        MphFromCadDoc = 1,
        Mph = 2
    }
}

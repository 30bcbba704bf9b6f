/*
 * Two-value enum; Other is zero and so the default.
 */
namespace Rennetor.InventorOneWindowAddIn
{
    public enum CurrentEnvironment
    {
        Other,
        Analyze
    }
}

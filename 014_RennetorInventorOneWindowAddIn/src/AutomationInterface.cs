/*
 * Contract with a single void method taking one bool, preExport.
 */
namespace Rennetor.InventorOneWindowAddIn
{
    public interface AutomationInterface
    {
        void ModelIsBeingExportedByLiveLink(bool preExport);
    }
}

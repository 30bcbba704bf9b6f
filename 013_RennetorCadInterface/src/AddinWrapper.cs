/*
 * Holds the InventorInterface instance given to the constructor and returns that same instance
 * through the read-only Addin property.
 */
namespace Rennetor.CadInterface
{
    public class AddinWrapper
    {
        InventorInterface _Addin;

        public AddinWrapper(InventorInterface addin)
        {
            _Addin = addin;
        }

        public InventorInterface Addin
        {
            get
            {
                return _Addin;
            }
        }
    }
}

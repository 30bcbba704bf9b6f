/*
 * Four entity kinds, Point through Domain, numbered zero to three.
 */
namespace Rennetor.InventorOneWindowAddIn
{
    public enum EntityType
    {
        Point,
        Edge,
        Face,
        Domain
    }
}

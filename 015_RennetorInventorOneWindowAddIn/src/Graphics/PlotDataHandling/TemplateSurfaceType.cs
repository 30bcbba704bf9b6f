/*
 * Lists five template surface shapes; cone and arrow have negative forms.
 */
namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling {
    public enum TemplateSurfaceType { Cone, ConeNegative, Arrow, ArrowNegative, Sphere }
}

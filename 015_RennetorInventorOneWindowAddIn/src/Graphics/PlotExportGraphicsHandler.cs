/*
 * Declares a graphics handler whose constructor takes the application, selection, graphics and
 * file handlers plus an init callback, and keeps none of them.
 */
using Rennetor.InventorOneWindowAddIn.FileHandling;
using Inventor;
using System;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
    class PlotExportGraphicsHandler
    {
        public PlotExportGraphicsHandler(Application inApplication, SelectionHandler selectionHandler, GraphicsHandler graphicsHandler, FileHandler fileHandler, Action initGraphicsHandler)
        {

        }
    }
}

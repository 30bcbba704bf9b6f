/*
 * Wraps the file handler's current modelling document and reads every property from it again on
 * each access. Callers therefore see whichever document the handler holds at that moment, not one
 * captured at construction.
 */
using System.Security.Principal;
using Inventor;
using Rennetor.InventorOneWindowAddIn.Common;
using Rennetor.InventorOneWindowAddIn.FileHandling;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
	///<summary>TargetModellingDocument gives access to the SurfaceBodies, GraphicsDataSets and ClientGraphics of the current modelling document.
	/// These classes are necessary for visualization purposes. They are not available in the same way in all modelling documents,
	/// such as Assembly documents, so SurfaceBodies and ClientGraphicsCollection are fetched through helper methods.
	/// </summary>
	class TargetModellingDocument
	{
	    private readonly FileHandler m_fileHandler;

        public TargetModellingDocument(FileHandler fileHandler)
        {
            m_fileHandler = fileHandler;
        }

	    /// <summary>
	    /// Returns the handler's document itself; the other properties reach that same document
	    /// through the handler on every read.
	    /// </summary>
	    public Document Document
	    {
            get { return m_fileHandler.ModelingDocument; }
	    }

        public SurfaceBodies SurfaceBodies 
        { 
            get
            {
                return Utils.GetSurfaceBodies(m_fileHandler.ModelingDocument);
            }
        }

        public ClientGraphicsCollection ClientGraphicsCollection
        {
            get
            {
                return Utils.GetClientGraphicsCollection(m_fileHandler.ModelingDocument);
            }
        }

        /// <summary>
        /// Read straight off the document, unlike the two Utils-backed properties above.
        /// </summary>
        public GraphicsDataSetsCollection GraphicsDataSetsCollection
        {
            get 
            {
                return m_fileHandler.ModelingDocument.GraphicsDataSetsCollection;
            }
        }

        public Views Views
        {
            get 
            {
                return m_fileHandler.ModelingDocument.Views;
            }
        }
	}
}

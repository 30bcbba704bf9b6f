using Inventor;

namespace Rennetor.InventorOneWindowAddIn
{
    public partial class StandardAddInServer
    {
        /// <summary>
        /// Called by Inventor when the add-in is loaded: keeps the application and site, then loads
        /// the one window part when this is the version to load.
        /// </summary>
        public void Activate(ApplicationAddInSite addInSiteObject, bool firstTime)
        {
            m_applicationAddInSite = addInSiteObject;
            m_inventorApplication = addInSiteObject.Application;
            m_firstTime = firstTime;

            InitializeOneWindow();
        }
    }
}

/*
 * Connects to a companion LiveLink add-in inside Inventor and forwards selection and hidden-body
 * calls to it. The constructor searches the loaded add-ins by a display name built from the
 * version identifier. It stores the automation object of the first active match that exposes one
 * and asks it for a reciprocal connection using the server id. Later calls go through dynamic late
 * binding, do nothing when no automation object was stored, and log exceptions instead of throwing
 * them.
 */
using Inventor;
using System;
using System.Collections.Generic;

namespace Rennetor.InventorOneWindowAddIn
{
    class LiveLinkAutomationHandler
    {
        public object LiveLinkAutomation { get; set; }
        private readonly Inventor.Application inventorApplication;
        private readonly string versionIdentifier;
        private readonly string serverId;

        public LiveLinkAutomationHandler(Inventor.Application inventorApplication, string versionIdentifier, string serverId)
        {
            this.inventorApplication = inventorApplication;
            this.versionIdentifier = versionIdentifier;
            this.serverId = serverId;
            SetLiveLinkAutomation();
        }

        private void SetLiveLinkAutomation()
        {
            // The display name must match exactly, including the version identifier in
            // parentheses.
            string liveLinkAddInName = "LiveLink for RENNETOR (" + versionIdentifier + ")";

            foreach (ApplicationAddIn addin in inventorApplication.ApplicationAddIns)
            {
                if (addin.DisplayName.Equals(liveLinkAddInName))
                {
                    // An inactive match is only logged; LiveLinkAutomation stays null unless
                    // another add-in with that name qualifies.
                    if (addin.Activated)
                    {
                        LogHandler.Log(addin.DisplayName + " is active.");

                        // An active match without an automation object does not end the search, so
                        // a later add-in with the same name can still be used.
                        if (addin.Automation != null)
                        {
                            LiveLinkAutomation = addin.Automation;
                            ((dynamic)LiveLinkAutomation).Addin.RequestReciprocalAutomationConnection(serverId);

                            // The search stops at the first add-in that was connected.
                            break;
                        }
                    }
                    else
                    {
                        LogHandler.Log(addin.DisplayName + " is not active.");
                    }
                }
            }
        }

        public void SetHiddenBodiesToTransfer(HashSet<SurfaceBody> surfaceBodies)
        {
            try
            {
                if (LiveLinkAutomation != null)
                {
                    LogHandler.Log("LiveLinkAutomation.GetType().Name = " + LiveLinkAutomation.GetType().Name);
                    ((dynamic)LiveLinkAutomation).Addin.SetHiddenBodiesToTransfer(surfaceBodies);
                }
            }
            catch (Exception oEx)
            {
                LogHandler.LogException(oEx);
            }
        }

        /// <summary>
        /// Returns false both when no automation object exists and when the call fails, so false
        /// does not prove that the selections are unchanged.
        /// </summary>
        public bool IsSelectionsChanged()
        {
            try
            {
                if (LiveLinkAutomation != null)
                {
                    return ((dynamic)LiveLinkAutomation).Addin.IsSelectionsChanged();
                }

                return false;
            }
            catch (Exception oEx)
            {
                LogHandler.LogException(oEx);
                return false;
            }
        }

        internal void SelectionChangedReceived()
        {
            try
            {
                if (LiveLinkAutomation != null)
                {
                    ((dynamic)LiveLinkAutomation).Addin.SelectionChangedReceived();
                }
            }
            catch (Exception oEx)
            {
                LogHandler.LogException(oEx);
            }
        }


    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Rennetor.InventorOneWindowAddIn {

    internal class VersionHandler {
        /// <summary>
        /// Checks all RENNETOR Addins and determines if accoding to versions this version of the open live link should be loaded
        /// </summary>
        /// <param name="inventorApplication"></param>
        /// <param name="addinAssembly"></param>
        /// <returns></returns>
        internal static bool LoadThisOneWindowVersion(Inventor.Application inventorApplication, Assembly addinAssembly) {
            try {
                List<Version> liveLinkRENNETORVersions = new List<Version>();
                Version thisOneWindowAddinRENNETORVersion = null;
                Version thisThisIsLiveLink = null;
                thisThisIsLiveLink = GetRENNETORVersion(addinAssembly.Location);

                Version latestLiveLink = null;
                Version latestOneWindow = null;
                Boolean temporaryAddin = false;             ///Determines if there's an temporary addin from RENNETOR installed in Inventor.

                ///Loop trough all Addins to find RENNETOR Addins
                for (int i = 1; i <= inventorApplication.ApplicationAddIns.Count; i++) {
                    if (inventorApplication.ApplicationAddIns[i].DisplayName.Contains("RENNETOR") &&
                        inventorApplication.ApplicationAddIns[i].Activated) {
                        ///If Addin is a RENNETOR Addin chect the Version
                        object currentAddinObject = inventorApplication.ApplicationAddIns[i].Automation;

                        if (currentAddinObject != null) {
                            Type currentAddinObjectType = currentAddinObject.GetType();

                            ///Check if addin is Live Link Addin
                            if (IsLiveLinkAddin(currentAddinObject)) {
                                latestOneWindow = GetRENNETORVersion(currentAddinObjectType.Assembly.Location);
                                ///Check if addin is a temporary addin and is installed in the Inventor folder
                                if (currentAddinObjectType.Assembly.Location.Contains("Inventor")) { temporaryAddin = true; }
                                if (latestLiveLink == null) {
                                    latestLiveLink = new Version(latestOneWindow.Major, latestOneWindow.Minor, latestOneWindow.Build);
                                } else if (latestOneWindow >= latestLiveLink) {
                                    latestLiveLink = new Version(latestOneWindow.Major, latestOneWindow.Minor, latestOneWindow.Build);
                                }
                            }

                            ///Check type of Addin
                            if (currentAddinObjectType.Equals(typeof(OneWindowAutomation))) {
                                ///Check if the addin is realy a One Window addin by calling the automation method of that addin
                                if (((OneWindowAutomation)currentAddinObject).IsOneWindowAddin()) {
                                    ///Check the version of the One Window addin
                                    ///ApplicationAddIns.get_Item(i).Location is the filepath of the dll associated with the addin
                                    if (thisOneWindowAddinRENNETORVersion == null) {
                                        thisOneWindowAddinRENNETORVersion = GetRENNETORVersion(inventorApplication.ApplicationAddIns[i].Location);
                                    } else {
                                        Version tmp = GetRENNETORVersion(inventorApplication.ApplicationAddIns[i].Location);
                                        if (tmp >= thisOneWindowAddinRENNETORVersion) {
                                            thisOneWindowAddinRENNETORVersion = tmp;
                                        }
                                    }
                                }
                            } else {
                                if (IsLiveLinkAddin(currentAddinObject)) {
                                    ///Add the RENNETOR version of all live link versions found
                                    liveLinkRENNETORVersions.Add(GetRENNETORVersion(inventorApplication.ApplicationAddIns[i].Location));
                                }
                            }
                        }
                    }
                }

                if (liveLinkRENNETORVersions.Count > 0 && thisThisIsLiveLink != null) {
                    ///If the current live link is the latest live link, return true
                    if (thisThisIsLiveLink == latestLiveLink) {
                        return true;
                    } else if (!temporaryAddin) {
                        return false;
                    } else if (!liveLinkRENNETORVersions.Contains(thisThisIsLiveLink)) {
                        return false;
                    } else if (thisThisIsLiveLink == thisOneWindowAddinRENNETORVersion) {
                        return true;
                    }
                }
                return false;
            } catch (Exception) { }

            return true;
        }

        /// <summary>
        /// Returns the version of LiveLink.
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        internal static Version GetRENNETORVersion(string assembly) {
            FileVersionInfo LiveLinkAssemblyVersion = FileVersionInfo.GetVersionInfo(assembly);
            ///RENNETOR version is ProductMajorPart, ProductMinorPart and ProductBuildPart
            return new Version(LiveLinkAssemblyVersion.ProductMajorPart, LiveLinkAssemblyVersion.ProductMinorPart, LiveLinkAssemblyVersion.ProductBuildPart);
        }

        /// <summary>
        /// Determine if the addin is has the functions needed for a Live Link addin
        /// Done like this, since all Live Link addins does not have the same interface.
        /// </summary>
        /// <param name="addinInterface"></param>
        /// <returns></returns>
        private static bool IsLiveLinkAddin(object addinInterface) {
            try {
                if (addinInterface != null) {
                    Type addinInterfaceType = addinInterface.GetType();
                    PropertyInfo myAddinProperty = addinInterfaceType.GetProperty("Addin");
                    if (myAddinProperty == null) { return false; }

                    MethodInfo myAddinGetMethod = myAddinProperty.GetGetMethod();
                    if (myAddinGetMethod == null) { return false; }

                    addinInterface = myAddinGetMethod.Invoke(addinInterface, null);
                    if (addinInterface == null) { return false; }

                    addinInterfaceType = addinInterface.GetType();

                    myAddinGetMethod = addinInterfaceType.GetMethod("SetActiveParameterListHandler");
                    if (myAddinGetMethod == null) { return false; }

                    myAddinGetMethod = addinInterfaceType.GetMethod("GetParameterListHandler");
                    if (myAddinGetMethod == null) { return false; }

                    return true;
                }
            } catch (Exception) { }

            return false;
        }
    }
}

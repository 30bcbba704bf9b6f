/*
 * Decides whether this copy of the add-in should load by comparing its product version with
 * versions found among Inventor's activated add-ins. LoadThisOneWindowVersion walks
 * ApplicationAddIns once, sorting each Automation object with IsLiveLinkAddin's reflection test
 * and an exact OneWindowAutomation type check. GetRENNETORVersion cuts versions to
 * major.minor.build so == can compare them. Nothing is cached; each call rescans.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Rennetor.InventorOneWindowAddIn
{
    internal class VersionHandler
    {
        /// <summary>
        /// Returns true when this version equals the highest LiveLink file version, or appears
        /// among LiveLink versions and equals the highest one-window version; false when no
        /// LiveLink add-in is active.
        /// </summary>
        internal static bool LoadThisOneWindowVersion(Inventor.Application inventorApplication, Assembly addinAssembly)
        {
            try
            {
                List<Version> rennetorVersions = new List<Version>();
                Version oneWindowAddinVersion = null;
                Version thisRennetorVersion = VersionHandler.GetRENNETORVersion(addinAssembly.Location);
                Version highestInstalledLiveLinkVersion = null;
                Version testedVersion = null;
                foreach (Inventor.ApplicationAddIn addin in inventorApplication.ApplicationAddIns)
                {
                    if (addin.Activated)
                    {
                        Type interfaceType = null;
                        object addinInterface = addin.Automation;
                        if (addinInterface != null)
                            interfaceType = addinInterface.GetType();
                        if (addinInterface != null && VersionHandler.IsLiveLinkAddin(addinInterface))
                        {
                            // Read from the FileVersion string of the Automation object's
                            // assembly, unlike the product-version reads elsewhere; a missing or
                            // unparsable string throws into the catch.
                            testedVersion = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(interfaceType.Assembly.Location).FileVersion);
                            // Truncation matters: Version(6,1,2) never equals Version(6,1,2,0), so
                            // a four-part value could not match this assembly's version below.
                            if (highestInstalledLiveLinkVersion == null)
                                highestInstalledLiveLinkVersion = new Version(testedVersion.Major, testedVersion.Minor, testedVersion.Build);
                            else if (testedVersion >= highestInstalledLiveLinkVersion)
                                highestInstalledLiveLinkVersion = new Version(testedVersion.Major, testedVersion.Minor, testedVersion.Build);
                        }
                        // Exact type equality, so subclasses don't count; because of the else-if,
                        // such an add-in never enters rennetorVersions even if it passes the
                        // LiveLink test.
                        if (addinInterface != null && interfaceType.Equals(typeof(OneWindowAutomation)))
                        {
                            OneWindowAutomation testAutomation = (OneWindowAutomation)addinInterface;
                            if (testAutomation.IsOneWindowAddin())
                            {
                                // Keeps the highest seen: add-ins at 6.1.2 and 6.2.0 give 6.2.0.
                                if (oneWindowAddinVersion == null)
                                    oneWindowAddinVersion = VersionHandler.GetRENNETORVersion(addin.Location);
                                else
                                {
                                    Version tempVersion = VersionHandler.GetRENNETORVersion(addin.Location);
                                    if (tempVersion >= oneWindowAddinVersion)
                                        oneWindowAddinVersion = tempVersion;
                                }
                            }
                        }
                        else if (addinInterface != null && VersionHandler.IsLiveLinkAddin(addinInterface))
                            rennetorVersions.Add(VersionHandler.GetRENNETORVersion(addin.Location));
                    }
                }
                if (rennetorVersions.Count > 0 && thisRennetorVersion != null)
                {
                    // Example: this version 6.1.2, LiveLink add-ins at 6.1.2 and 6.2.0, highest
                    // one-window 6.2.0; not highest but listed, so the last branch compares 6.1.2
                    // with 6.2.0 and returns false.
                    if (thisRennetorVersion == highestInstalledLiveLinkVersion)
                        return true;
                    else if (!rennetorVersions.Contains(thisRennetorVersion))
                        return false;
                    else
                    {
                        if (thisRennetorVersion == oneWindowAddinVersion)
                            return true;
                        else
                            return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception)
            {
                // Any failure during the scan lets this copy load.
                return true;
            }
        }

        internal static Version GetRENNETORVersion(string assembly)
        {
            System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly);
            return new Version(versionInfo.ProductMajorPart, versionInfo.ProductMinorPart, versionInfo.ProductBuildPart);
        }

        /// <summary>
        /// Identifies a LiveLink add-in by shape: a public Addin property getter whose value has
        /// SetActiveParameterListHandler and GetParameterListHandler methods.
        /// </summary>
        private static bool IsLiveLinkAddin(object addinInterface)
        {
            try
            {
                if (addinInterface != null)
                {
                    Type interfaceType = addinInterface.GetType();
                    PropertyInfo addinProperty = interfaceType.GetProperty("Addin");
                    if (addinProperty == null)
                        return false;

                    MethodInfo getter = addinProperty.GetGetMethod();
                    if (getter == null)
                        return false;
                    else
                    {
                        addinInterface = getter.Invoke(addinInterface, null);

                        if (addinInterface == null)
                            return false;

                        interfaceType = addinInterface.GetType();
                        // GetMethod throws on overloaded names; the catch turns that into false.
                        getter = interfaceType.GetMethod("SetActiveParameterListHandler");
                        if (getter == null)
                            return false;

                        getter = interfaceType.GetMethod("GetParameterListHandler");
                        if (getter == null)
                            return false;
                        else
                            return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}

/*
 * Finds the connected LiveLink add-in in the Solid Edge session with the highest file version and
 * hands its parameter list handler to every other qualifying add-in. An add-in qualifies by
 * reflection: its type must expose the handler getter and setter, and the handler must expose the
 * three list methods, all looked up by name. Before this, an old loaded module can cause matching
 * add-ins to be disconnected. The caller learns whether its own add-in is at least the highest
 * version found.
 */
using Rennetor.SolidEdgeAddIn.Common;
using SolidEdgeFramework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Rennetor.CadInterface
{
    public class VersionHandler
    {
        /// <summary>
        /// Invokes GetParameterListHandler as part of the check. A null handler, any missing
        /// method, or any exception, such as an ambiguous overload in GetMethod, gives false.
        /// </summary>
        private static bool AddinContainsParameterHandlingInterfaces(object addin, Type addinType)
        {
            try
            {
                MethodInfo mi = addinType.GetMethod("SetActiveParameterListHandler");
                if (mi == null)
                {
                    return false;
                }

                mi = addinType.GetMethod("GetParameterListHandler");
                if (mi == null)
                {
                    return false;
                }
                object paramListHndlr = mi.Invoke(addin, null);
                if (paramListHndlr == null)
                {
                    return false;
                }

                Type parameterListHandlerType = paramListHndlr.GetType();
                mi = parameterListHandlerType.GetMethod("RetrieveParameterList");
                if (mi == null)
                {
                    return false;
                }

                mi = parameterListHandlerType.GetMethod("AddToParameterList");
                if (mi == null)
                {
                    return false;
                }

                mi = parameterListHandlerType.GetMethod("RemoveFromParameterList");
                if (mi == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsHighestLiveLinkVersion(object currentAddin, Application solidEdgeApp)
        {
            List<object> otherAddinList = new List<object>();
            Type addinType;
            object addin = null;
            Version addinVersion = null;
            Type currentAddinType = currentAddin.GetType();
            Version highestVersion = null;
            object highestVersionAddin = null;
            #region
            // Runs outside the try below, so a matching module whose file version string is
            // missing or not numeric makes new Version throw out of the method.
            foreach (var item in System.Diagnostics.Process.GetCurrentProcess().Modules)
            {
                if (item is ProcessModule && ((ProcessModule)item).FileName.Contains("selrivio"))
                {
                    Version loadedVersion = new Version(((ProcessModule)item).FileVersionInfo.FileVersion);
                    Version currentVersion = new Version(FileVersionInfo.GetVersionInfo(currentAddinType.Assembly.Location).FileVersion);
                    Version cutVersion = new Version(4, 4, 0, 0);
                    if ((loadedVersion < currentVersion) && (loadedVersion < cutVersion))
                    {
                        foreach (var addin1 in solidEdgeApp.AddIns)
                        {
                            AddIn addIn = addin1 as AddIn;
                            if (addIn != null)
                            {
                                // Disconnects each add-in whose description names LiveLink for
                                // RENNETOR, except the 4.4 one; this repeats for every qualifying
                                // module.
                                if (addIn.Description.Contains("LiveLink for RENNETOR") && !addIn.Description.Contains("LiveLink for RENNETOR (4.4)"))
                                {
                                    DebugMsgOutputer.writeToFile("FilePath: " + ((ProcessModule)item).FileVersionInfo.FileName, true);
                                    addIn.Connect = false;
                                }
                                
                            }
                        }
                    }
                }
            }
            #endregion
            try
            {
                // The calling add-in must pass the same check itself, or the method returns false
                // without redirecting any handler.
                if (!AddinContainsParameterHandlingInterfaces(currentAddin, currentAddinType))
                {
                    return false;
                }
                AddIns LiveLinkAddins = solidEdgeApp.AddIns;
                foreach (AddIn addInObject in LiveLinkAddins)
                {
                    // Only connected add-ins count, and any that fail the check are skipped.
                    if (addInObject.Connect)
                    {
                        addin = addInObject.Object;
                        if (addin != null)
                        {
                            addinType = addin.GetType();
                            if (!AddinContainsParameterHandlingInterfaces(addin, addinType))
                            {
                                continue;
                            }

                            addinVersion = GetAssemblyFileVersion(addinType);
                            if (highestVersion == null)
                            {
                                highestVersion = addinVersion;
                                highestVersionAddin = addin;
                    }
                            else if (addinVersion >= highestVersion)
                            {
                                otherAddinList.Add(highestVersionAddin);
                                highestVersion = addinVersion;
                                highestVersionAddin = addin;
                            }
                            else
                            {
                                otherAddinList.Add(addin);
                            }
                        }
                    }
                }

                // The other add-ins all receive the same handler object, so they share one
                // parameter list. With a single qualifying add-in, nothing is redirected.
                if (otherAddinList.Count > 0)
                {
                    addinType = highestVersionAddin.GetType();
                    MethodInfo MeHandlerMI = addinType.GetMethod("GetParameterListHandler");
                    object parameterListHandler = MeHandlerMI.Invoke(highestVersionAddin, null);

                    foreach (var otherAddin in otherAddinList)
                    {
                        addinType = otherAddin.GetType();

                        MethodInfo setHandlerMI = addinType.GetMethod("SetActiveParameterListHandler");
                        if (setHandlerMI != null)
                        {
                            setHandlerMI.Invoke(otherAddin, new object[] { parameterListHandler });
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            // No qualifying connected add-in gives false. Otherwise the caller wins when its own
            // version is at least the highest, so a tie also returns true.
            if (highestVersion == null)
            {
                return false;
            }
            return GetAssemblyFileVersion(currentAddin.GetType()) >= highestVersion;
        }

        /// <summary>
        /// Reads the file version of the assembly's file on disk, not the assembly version. Parsing
        /// throws when that string is null or malformed.
        /// </summary>
        public static Version GetAssemblyFileVersion(Type objectType)
        {
            return new Version(FileVersionInfo.GetVersionInfo(objectType.Assembly.Location).FileVersion);
        }
    }
}

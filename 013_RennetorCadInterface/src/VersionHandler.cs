using Rennetor.CadInterface.CADParameters;
using Inventor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace Rennetor.CadInterface
{
    public class VersionHandler
    {
        #region Add-in version checking

        private static bool AddinContainsParameterHandlingInterfaces(Object addin, Type addinType)
        {
            try
			{
				// these properties are needed to manage the lists of parameters between migrated sessions	
				MethodInfo setmi = addinType.GetMethod("SetActiveParameterListHandler");
                if (null == setmi)
                    return false;

				MethodInfo getmi = addinType.GetMethod("GetParameterListHandler");
				if (null == getmi)
					return false;
			
				// to manage list of parameters
				Object handler = getmi.Invoke(addin, null);
                if (null == handler)
                    return false;

				// we also need to check that the class that manages the parameter list contains all the correct methods
				Type handlerType = handler.GetType();

				MethodInfo retrievemi = handlerType.GetMethod("RetrieveParameterList");
				if (null == retrievemi)
					return false;

				MethodInfo addmi = handlerType.GetMethod("AddToParameterList");
				if (null == addmi)
					return false;

				MethodInfo removemi = handlerType.GetMethod("RemoveFromParameterList");
				return (null != removemi);
			}
			catch (Exception e)
			{
				return false;
			}
        }

        /// <summary>
        /// Checks if there is an add-in running with a later version than itself.
        /// Sets the active parameter list handler, whatever class that defines
        /// it, with the one of the class with the highest version.
        /// </summary>
        /// <returns>Whether or not a later version of the add-in is active.</returns>
        public static bool IsHighestLiveLinkVersion(Object currentAddin, Inventor.Application inventorApp)
        {
            List<Object> oldParameterManagerList = new List<object>();

            Type addinType;
            Object addin;
            Version highestAddinAssemblyVersion = null;
            Version addinAssemblyFileVersion = null;
            Object highestVersionAddin = null;
    				
            try
            {

                ApplicationAddIns addins = inventorApp.ApplicationAddIns;
                foreach (ApplicationAddIn addinObject in addins)
                {
                    if (addinObject.Activated)
                    {
                        addin = addinObject.Automation;
                        if (null == addin)
                            continue;

                        addinType = addin.GetType();
                        PropertyInfo pi = addinType.GetProperty("Addin");
                        if (null == pi)
                            continue;

                        MethodInfo mi = pi.GetGetMethod();
                        if (null == mi)
                            continue;

                        addin = mi.Invoke(addin, null);
                        if (null == addin)
                            continue;

                        addinType = addin.GetType();
                        if (AddinContainsParameterHandlingInterfaces(addin, addinType))
                        {
                            addinAssemblyFileVersion = GetAssemblyFileVersion(addinType);

                             if (null == highestAddinAssemblyVersion)
                             {
                                 highestAddinAssemblyVersion = addinAssemblyFileVersion;
                                 highestVersionAddin = addin;
                             }
                             else if (addinAssemblyFileVersion >= highestAddinAssemblyVersion)
                             {
                                 oldParameterManagerList.Add(highestVersionAddin);
                                 highestAddinAssemblyVersion = addinAssemblyFileVersion;
                                 highestVersionAddin = addin;
                             }
                             else
                             {
                                 oldParameterManagerList.Add(addin);
                             }
                        }
                    }
                }
                
                // to update the active parameter list to correspond to the one of the highest version, 
                // we set the parameter handling interfaces of the old ones to new from the highest version
                if (oldParameterManagerList.Count > 0)
                {
                    addinType = highestVersionAddin.GetType();
                    MethodInfo getParameterHandler = addinType.GetMethod("GetParameterListHandler");
                    Object latestParameterHandler = getParameterHandler.Invoke(highestVersionAddin, null);

                    foreach (Object oldVersionAddin in oldParameterManagerList)
                    {
                        addinType = oldVersionAddin.GetType();
                        MethodInfo setParameterHandler = addinType.GetMethod("SetActiveParameterListHandler");
                        if (null != setParameterHandler)
                        {
                            setParameterHandler.Invoke(oldVersionAddin, new object[] { latestParameterHandler });
                        }
                    }
                }
                                
            }
            catch (Exception e)
            {
                return false;
            }

            if (null == highestAddinAssemblyVersion)
                return false;

            // now retrieve/create the list of saved parameters from the Inventor file 
            try
            {
                Type newestAddinType = highestVersionAddin.GetType();
                MethodInfo newestInitializeMethod = newestAddinType.GetMethod("InitializeParameterSelection");

                if (null != newestInitializeMethod)
                {
                    newestInitializeMethod.Invoke(highestVersionAddin, new object[] { true });
                }

            }
            catch (Exception e)
            {
            }

            return (GetAssemblyFileVersion(currentAddin.GetType()) >= highestAddinAssemblyVersion);
        }

        #endregion

        #region Internal methods

        public static Version GetAssemblyFileVersion(Type objectType)
        {
            return (new Version(FileVersionInfo.GetVersionInfo((objectType.Assembly.Location)).FileVersion));
        }



        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.InteropServices;
using System.ServiceModel;
using CsTestClient.BidirectionalServiceReference;

/// <summary>
/// The bridge behind the exports of Module1: a BidirectionalServiceClient for the named pipe of the
/// CAD program's add-in, forwarding each export. The interface name and the pipe address are the
/// appSettings InterfaceName, BaseAddress and EndPoint of this library's own .config file.
/// Strings are C strings; lists of strings are one C string in which each string ends with a '\0'
/// and the list with one more '\0'; a null or empty list of parameter names reaches the add-in as null, which asks
/// for all parameters. A returned string stays valid until the same export is called again.
/// </summary>
internal static unsafe class Llbridge
{
    private static BidirectionalServiceClient client;
    private static KeyValueConfigurationCollection settings;
    private static readonly Dictionary<string, IntPtr> results = new Dictionary<string, IntPtr>();

    private static string Setting(string key)
    {
        if (settings == null)
            settings = ConfigurationManager.OpenExeConfiguration(typeof(Llbridge).Assembly.Location).AppSettings.Settings;
        KeyValueConfigurationElement element = settings[key];
        return element == null ? "" : element.Value;
    }

    private static IBidirectionalService Service
    {
        get
        {
            if (client == null)
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                binding.ReceiveTimeout = new TimeSpan(0, 45, 0);
                binding.SendTimeout = new TimeSpan(0, 45, 0);
                client = new BidirectionalServiceClient(binding, new EndpointAddress(Setting("BaseAddress") + "/" + Setting("EndPoint")));
            }
            return client;
        }
    }

    private static sbyte* Return(string export, string value)
    {
        IntPtr old;
        if (results.TryGetValue(export, out old))
            Marshal.FreeHGlobal(old);
        IntPtr result = IntPtr.Zero;
        if (value != null)
        {
            byte[] bytes = System.Text.Encoding.Default.GetBytes(value + "\0\0");
            result = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, result, bytes.Length);
        }
        results[export] = result;
        return (sbyte*)result;
    }

    private static sbyte* ReturnList(string export, string[] values)
    {
        return Return(export, values == null ? null : string.Concat(Array.ConvertAll(values, v => v + "\0")));
    }

    private static string[] ToStrings(sbyte* s)
    {
        if (s == null)
            return null;
        List<string> strings = new List<string>();
        while (*s != 0)
        {
            string str = new string(s);
            strings.Add(str);
            while (*s != 0)
                s++;
            s++;
        }
        return strings.Count == 0 ? null : strings.ToArray();
    }

    internal static sbyte* getInterfaceName()
    {
        return Return("getInterfaceName", Setting("InterfaceName"));
    }

    internal static bool setEquations(int nEquations, sbyte** names, sbyte** values)
    {
        string[] n = new string[nEquations];
        string[] v = new string[nEquations];
        for (int i = 0; i < nEquations; i++)
        {
            n[i] = new string(names[i]);
            v[i] = new string(values[i]);
        }
        return Service.setEquations(nEquations, n, v) != 0;
    }

    internal static sbyte* exportModel2(sbyte* assocFileName)
    {
        return ReturnList("exportModel2", Service.exportModel2(new string(assocFileName)));
    }

    internal static sbyte* exportModel3(sbyte* cadIdsFile, int needAllBodies)
    {
        return ReturnList("exportModel3", Service.exportModel3(new string(cadIdsFile), needAllBodies));
    }

    internal static sbyte* getGeomUnit(int type)
    {
        return Return("getGeomUnit", Service.getGeomUnit(type));
    }

    internal static sbyte* getLastError()
    {
        return Return("getLastError", Service.getLastError());
    }

    internal static sbyte* getLastErrorDetails()
    {
        return Return("getLastErrorDetails", Service.getLastErrorDetails());
    }

    internal static sbyte* getLastWarnings()
    {
        return Return("getLastWarnings", Service.getLastWarnings());
    }

    internal static bool openModel(sbyte* model)
    {
        return Service.openModel(new string(model)) != 0;
    }

    internal static bool saveModel(sbyte* filename)
    {
        return Service.saveModel(new string(filename)) != 0;
    }

    internal static bool close()
    {
        return Service.close() != 0;
    }

    internal static bool quit()
    {
        Service.quit();
        return true;
    }

    /// <summary>
    /// Nothing to switch: the add-in in the CAD program does the work.
    /// </summary>
    internal static void useCKL()
    {
    }

    /// <summary>
    /// Ends the connection to the CAD program; the next export opens a new one.
    /// </summary>
    internal static void terminateLL()
    {
        if (client != null)
        {
            try
            {
                client.Abort();
            }
            catch (Exception)
            {
                // A client whose channel failed has nothing left to abort
            }
            client = null;
        }
    }

    /// <summary>
    /// exportModel has version 3 (exportModel3) and getGeomUnit version 2 (length and angle units);
    /// the other exports of Module1 version 1; anything else 0.
    /// </summary>
    internal static int queryFeatureVersion(sbyte* featureName)
    {
        string name = new string(featureName);
        if (name == "exportModel")
            return 3;
        if (name == "getGeomUnit")
            return 2;
        return typeof(Module1).GetMethod(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic) != null ? 1 : 0;
    }

    internal static sbyte* queryFeatureType(sbyte* featureName)
    {
        return Return("queryFeatureType", Service.queryFeatureType(new string(featureName)));
    }

    internal static sbyte* getParameterInfo(sbyte* inNames, sbyte** warning)
    {
        string warningText = "";
        string[] info = Service.getParameterInfo(ToStrings(inNames), ref warningText);
        if (warning != null)
            *warning = Return("getParameterInfo.warning", warningText);
        return ReturnList("getParameterInfo", info);
    }

    internal static void setAssocFlags(int assocFlags)
    {
        Service.setAssocFlags(assocFlags);
    }

    internal static void setObjectTypeFilter(int objectTypeFilterFlag)
    {
        Service.setObjectTypeFilter(objectTypeFilterFlag);
    }
}

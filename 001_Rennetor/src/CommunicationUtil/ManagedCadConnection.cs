/*
 * Exposes the static CAD functions of a loaded assembly as instance methods, marshalling .NET
 * strings to ANSI C strings and back. The constructor picks the type that holds the exports, and
 * each wrapper then looks up its function by name through Export. Most wrappers return a fallback
 * such as false, 0, "" or an empty array instead of calling when Export gives null. Each unmanaged
 * buffer allocated for an argument is freed in a finally block after the call, while strings the
 * library returns are copied into .NET strings and are not freed here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Rennetor.CommunicationUtil
{
    /// <summary>
    /// Connection to a CAD interface library: an assembly whose static functions are the library's
    /// exports (getInterfaceName, setEquations, exportModel3, ...), taking and returning C strings.
    /// Lists of strings are passed as one C string: each string ends with a '\0' and the list with
    /// one more '\0'. An export the library lacks is not called.
    /// </summary>
    unsafe class ManagedCadConnection
    {
        /// <summary>
        /// Delegate shapes for binding exports: sbyte* is a C string, sbyte** is an array of them
        /// or an out parameter, and an int result is read as a flag where nonzero means true.
        /// </summary>
        private delegate sbyte* StringFunction();
        private delegate sbyte* StringIntFunction(int value);
        private delegate sbyte* StringStringFunction(sbyte* value);
        private delegate sbyte* ExportModel2Function(sbyte* assocFileName);
        private delegate sbyte* ExportModel3Function(sbyte* cadIdsFile, int needAllBodies);
        private delegate sbyte* ParameterInfoFunction(sbyte* inNames, sbyte** warning);
        private delegate int EquationsFunction(int nEquations, sbyte** names, sbyte** values);
        private delegate int IntFunction();
        private delegate int IntStringFunction(sbyte* value);
        private delegate void VoidFunction();
        private delegate void VoidIntFunction(int value);
        private delegate void VoidStringFunction(sbyte* value);

        /// <summary>
        /// The type that declares getInterfaceName; every export is looked up on it.
        /// </summary>
        private readonly Type exports;

        public ManagedCadConnection(String dllPath)
        {
            Assembly library = Assembly.LoadFile(dllPath);
            // If several types declare getInterfaceName, the last one enumerated is kept.
            foreach (Type type in library.GetTypes())
            {
                if (type.GetMethod("getInterfaceName", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) != null)
                    exports = type;
            }
            if (exports == null)
                throw new Exception("No CAD interface in " + dllPath);
        }

        private T Export<T>(String name) where T : class
        {
            MethodInfo method = exports.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // With throwOnBindFailure false, CreateDelegate returns null instead of throwing when
            // the method's signature doesn't fit T, so such an export is treated like a missing
            // one.
            return method == null ? null : Delegate.CreateDelegate(typeof(T), method, false) as T;
        }

        private static String ToString(sbyte* s)
        {
            return s == null ? null : new String(s);
        }

        /// <summary>
        /// Walks a list ended by a double zero: the bytes a b 0 c 0 0 give {"ab", "c"}, and a null
        /// pointer or a leading zero byte gives an empty array.
        /// </summary>
        private static String[] ToStrings(sbyte* s)
        {
            List<String> strings = new List<String>();
            while (s != null && *s != 0)
            {
                String str = new String(s);
                strings.Add(str);
                // Moves past the current string and its terminator to the start of the next one.
                while (*s != 0)
                    s++;
                s++;
            }
            return strings.ToArray();
        }

        private static IntPtr ToListString(String[] strings)
        {
            // Builds the same list format for the library, so {"x","y"} becomes x\0y\0\0; the
            // caller owns the returned HGlobal block.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(String.Concat(Array.ConvertAll(strings, s => s + "\0")) + "\0");
            IntPtr list = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, list, bytes.Length);
            return list;
        }

        private String CallString(String name, String arg)
        {
            StringStringFunction f = Export<StringStringFunction>(name);
            if (f == null)
                return null;
            // The ANSI copy stays valid for the call and is freed afterwards, even if the call
            // throws.
            IntPtr s = Marshal.StringToHGlobalAnsi(arg);
            try
            {
                return ToString(f((sbyte*)s));
            }
            finally
            {
                Marshal.FreeHGlobal(s);
            }
        }

        private bool CallInt(String name)
        {
            IntFunction f = Export<IntFunction>(name);
            // A missing export and a zero result both give false.
            return f != null && f() != 0;
        }

        private bool CallIntString(String name, String arg)
        {
            IntStringFunction f = Export<IntStringFunction>(name);
            if (f == null)
                return false;
            IntPtr s = Marshal.StringToHGlobalAnsi(arg);
            try
            {
                return f((sbyte*)s) != 0;
            }
            finally
            {
                Marshal.FreeHGlobal(s);
            }
        }

        public String getInterfaceName()
        {
            // getInterfaceName is the one export the constructor required to exist, so it is
            // called without a presence check.
            return ToString(Export<StringFunction>("getInterfaceName")());
        }

        public int queryFeatureVersion(String featureName)
        {
            IntStringFunction f = Export<IntStringFunction>("queryFeatureVersion");
            // A missing export reports feature version 0.
            if (f == null)
                return 0;
            IntPtr s = Marshal.StringToHGlobalAnsi(featureName);
            try
            {
                return f((sbyte*)s);
            }
            finally
            {
                Marshal.FreeHGlobal(s);
            }
        }

        public String queryFeatureType(String featureName)
        {
            return CallString("queryFeatureType", featureName);
        }

        public bool setEquations(String[] names, String[] values)
        {
            EquationsFunction f = Export<EquationsFunction>("setEquations");
            if (f == null)
                return false;
            // Each name and value gets its own ANSI buffer, and the two pointer arrays are pinned
            // while the call runs. The count passed is names.Length, so values needs at least that
            // many entries.
            IntPtr[] n = Array.ConvertAll(names, s => Marshal.StringToHGlobalAnsi(s));
            IntPtr[] v = Array.ConvertAll(values, s => Marshal.StringToHGlobalAnsi(s));
            try
            {
                fixed (IntPtr* pn = n, pv = v)
                    return f(names.Length, (sbyte**)pn, (sbyte**)pv) != 0;
            }
            finally
            {
                // The buffers are freed right after the call, so the library has to copy any
                // string it keeps.
                Array.ForEach(n, Marshal.FreeHGlobal);
                Array.ForEach(v, Marshal.FreeHGlobal);
            }
        }

        public String getGeomUnit(int type)
        {
            StringIntFunction f = Export<StringIntFunction>("getGeomUnit");
            // A missing export and a null answer both give an empty unit.
            return f == null ? "" : ToString(f(type)) ?? "";
        }

        public void setObjectTypeFilter(int objectTypeFilter)
        {
            Export<VoidIntFunction>("setObjectTypeFilter")?.Invoke(objectTypeFilter);
        }

        public void setAssocFlags(int assocFlags)
        {
            Export<VoidIntFunction>("setAssocFlags")?.Invoke(assocFlags);
        }

        /// <summary>
        /// A library that exports exportModel3 takes the file of CAD ids.
        /// </summary>
        public bool usesCadIdsFile()
        {
            // Only the presence of exportModel3 decides this, matching the function exportModel
            // prefers.
            return Export<ExportModel3Function>("exportModel3") != null;
        }

        public void exportModel(ref String[] modelFiles, String cadIdsFile, bool needAllBodies)
        {
            ExportModel3Function f3 = Export<ExportModel3Function>("exportModel3");
            ExportModel2Function f2 = Export<ExportModel2Function>("exportModel2");
            IntPtr s = Marshal.StringToHGlobalAnsi(cadIdsFile);
            try
            {
                // exportModel3 is preferred over exportModel2, with needAllBodies passed as 1 or
                // 0. With neither export, ToStrings(null) leaves modelFiles as an empty array.
                modelFiles = ToStrings(f3 != null ? f3((sbyte*)s, needAllBodies ? 1 : 0) : f2 != null ? f2((sbyte*)s) : null);
            }
            finally
            {
                Marshal.FreeHGlobal(s);
            }
        }

        /// <summary>
        /// The library answers name, unit and value of each parameter, which become the names,
        /// descriptions and values; a null answer is an error. The parameters have no common unit.
        /// No names (the server asking for all parameters) go as a null list, which asks the library for all.
        /// </summary>
        public bool getParameterInfo(String[] inNames, ref String[] outNames, ref String[] outDescs, ref String[] outValues, ref String unit)
        {
            ParameterInfoFunction f = Export<ParameterInfoFunction>("getParameterInfo");
            if (f == null)
                return false;
            // Null or empty inNames is passed as a null pointer.
            IntPtr names = inNames == null || inNames.Length == 0 ? IntPtr.Zero : ToListString(inNames);
            sbyte* warning = null;
            try
            {
                sbyte* info = f((sbyte*)names, &warning);
                if (info == null)
                    return false;
                String[] strings = ToStrings(info);
                // The answer is flat triples of name, unit and value. Six strings
                // {"w","mm","5","h","mm","3"} give n = 2, with names w and h, descriptions mm and
                // mm, and values 5 and 3. Strings beyond a multiple of three are dropped.
                int n = strings.Length / 3;
                outNames = new String[n];
                outDescs = new String[n];
                outValues = new String[n];
                for (int i = 0; i < n; i++)
                {
                    outNames[i] = strings[3 * i];
                    outDescs[i] = strings[3 * i + 1];
                    outValues[i] = strings[3 * i + 2];
                }
                unit = "";
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(names);
            }
        }

        public String getLastError()
        {
            StringFunction f = Export<StringFunction>("getLastError");
            // A missing export gives "", but a null answer from the library gives null.
            return f == null ? "" : ToString(f());
        }

        public void getLastWarnings(ref String[] warnings)
        {
            StringFunction f = Export<StringFunction>("getLastWarnings");
            // A missing export gives an empty array, not null.
            warnings = f == null ? new String[0] : ToStrings(f());
        }

        public void getLastErrorDetails(ref String[] details)
        {
            StringFunction f = Export<StringFunction>("getLastErrorDetails");
            details = f == null ? new String[0] : ToStrings(f());
        }

        public void terminate()
        {
            // Calls the library's terminateLL export.
            Export<VoidFunction>("terminateLL")?.Invoke();
        }

        public bool openModel(String path)
        {
            // A nonzero result from the library means success; a missing export means false.
            return CallIntString("openModel", path);
        }

        public bool saveModel(String path)
        {
            return CallIntString("saveModel", path);
        }

        public bool close()
        {
            // Takes no argument and follows the same rule: nonzero means true.
            return CallInt("close");
        }

        public bool quit()
        {
            return CallInt("quit");
        }

        public void setTempDir(String tempDir)
        {
            // A missing export makes this a no-op.
            VoidStringFunction f = Export<VoidStringFunction>("setTempDir");
            if (f == null)
                return;
            IntPtr s = Marshal.StringToHGlobalAnsi(tempDir);
            try
            {
                f((sbyte*)s);
            }
            finally
            {
                Marshal.FreeHGlobal(s);
            }
        }
    }
}

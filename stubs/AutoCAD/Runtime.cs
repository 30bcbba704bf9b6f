// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.Runtime: the host's exception, command
// attribute, extension entry point and runtime classes, and the host's loading of an extension and running
// of its commands. Written from the callers in this repository.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        InvalidInput,
        KeyNotFound,
        NullObjectId,
        WasErased,
        InvalidExpression,
        FileNotFound,
        FileAccessErr
    }

    public class Exception : System.Exception
    {
        /// <summary>
        /// The message is the bare status name, such as KeyNotFound, and no ErrorStatus property
        /// keeps the status. AutoCAD's exception exposes an ErrorStatus property and reports names
        /// such as eKeyNotFound.
        /// </summary>
        internal Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { }
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Session = 0x2000000
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        internal string GlobalName { get; private set; }
        internal CommandFlags Flags { get; private set; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>
    /// The host's loader: loads an assembly, creates and initializes its IExtensionApplication types and
    /// registers the CommandMethod commands of every assembly loaded from then on.
    /// </summary>
    public static class ExtensionLoader
    {
        private static readonly List<IExtensionApplication> _Applications = new List<IExtensionApplication>();
        private static readonly Dictionary<string, MethodInfo> _Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        static ExtensionLoader()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => RegisterCommands(e.LoadedAssembly);
            AppDomain.CurrentDomain.GetAssemblies().ToList().ForEach(RegisterCommands);
        }

        /// <summary>Loads the assembly and returns the extension applications it initialized.</summary>
        public static IExtensionApplication[] Load(string fileName)
        {
            var assembly = Assembly.LoadFrom(fileName);
            var loaded = new List<IExtensionApplication>();
            foreach (var type in GetTypes(assembly).Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var application = (IExtensionApplication)Activator.CreateInstance(type);
                _Applications.Add(application);
                loaded.Add(application);
                application.Initialize();
            }
            var document = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (document != null)
            {
                document.Editor.OnEnteringQuiescentState();
            }
            return loaded.ToArray();
        }

        internal static void TerminateAll()
        {
            _Applications.ForEach(x => x.Terminate());
            _Applications.Clear();
        }

        internal static MethodInfo FindCommand(string name)
        {
            MethodInfo method;
            return _Commands.TryGetValue(name, out method) ? method : null;
        }

        private static void RegisterCommands(Assembly assembly)
        {
            if (assembly.IsDynamic) return;
            foreach (var type in GetTypes(assembly))
            {
                MethodInfo[] methods;
                try { methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(x => x.IsDefined(typeof(CommandMethodAttribute), false)).ToArray(); }
                catch (System.Exception) { continue; }
                foreach (var method in methods)
                {
                    foreach (CommandMethodAttribute attribute in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    {
                        _Commands[attribute.GlobalName] = method;
                    }
                }
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            catch (System.Exception) { return new Type[0]; }
        }
    }

    public class RXObject : IDisposable
    {
        public static RXClass GetClass(Type type)
        {
            return new RXClass(type);
        }

        /// <summary>Turns a pointer from QueryX back into its object.</summary>
        public static RXObject Create(IntPtr unmanagedPointer, bool autoDelete)
        {
            // The pointer is read as a GCHandle to a managed object, and autoDelete is ignored.
            // AutoCAD's Create instead wraps the native object found at that address.
            return unmanagedPointer == IntPtr.Zero ? null : GCHandle.FromIntPtr(unmanagedPointer).Target as RXObject;
        }

        public virtual IntPtr QueryX(RXClass protocolClass)
        {
            // Here no protocol extension is ever found. AutoCAD's QueryX returns the extension
            // object registered for that class on the object's runtime class.
            return IntPtr.Zero;
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class RXClass : RXObject
    {
        internal RXClass(Type type)
        {
            Type = type;
        }

        internal Type Type { get; private set; }

        public bool IsDerivedFrom(RXClass other)
        {
            return other != null && other.Type.IsAssignableFrom(Type);
        }
    }
}

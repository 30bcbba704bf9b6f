using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;

[assembly: CatalogReflectionContext(typeof(Rennetor.LiveLink.AutoCAD.LoadableTypesContext))]

namespace Rennetor.LiveLink.AutoCAD
{
    /// <summary>
    /// MEF catalogs this assembly through this context, which offers the types that load: where WPF is missing
    /// (Mono) the parameter grids cannot load, and the parts beside them are still found.
    /// </summary>
    public class LoadableTypesContext : ReflectionContext
    {
        public override Assembly MapAssembly(Assembly assembly)
        {
            return new LoadableTypesAssembly(assembly);
        }

        public override TypeInfo MapType(TypeInfo type)
        {
            return type;
        }

        private class LoadableTypesAssembly : Assembly
        {
            private readonly Assembly _Assembly;

            public LoadableTypesAssembly(Assembly assembly)
            {
                _Assembly = assembly;
            }

            public override string FullName { get { return _Assembly.FullName; } }

            public override Type[] GetTypes()
            {
                try
                {
                    return _Assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    return e.Types.Where(x => x != null).ToArray();
                }
            }
        }
    }
}

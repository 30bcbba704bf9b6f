namespace Rennetor.FendaTix.AddIn
{
	using System;
	using System.Reflection;

	// It's here instead of appdirectory, because we need to pass bin folder here as well for import.
	// That's why named Loader also
	public class ProxyLoader : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public Assembly LoadAssembly(string assemblyPath)
		{
			return Assembly.UnsafeLoadFrom(assemblyPath);
		}

		public Assembly ReflectionOnlyLoadFrom(string assemblyPath)
		{
			return Assembly.ReflectionOnlyLoadFrom(assemblyPath);
		}

		public void LoadFromAssemblyNoAssemblyReturn(string assemblyPath) => Assembly.UnsafeLoadFrom(assemblyPath);
	}
}

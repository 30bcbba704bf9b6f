/*
 * Keeps one stack of cleanup handlers that run when the app domain unloads or the process exits.
 * The static constructor creates the single instance, and that instance subscribes
 * SingletonDomainUnload to both events. AddHandler pushes handlers under a static lock, and the
 * unload method takes the same lock and calls the handlers in reverse order of registration.
 */
using System;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Runtime.CompilerServices;

namespace CrtImplementationDetails
{
	internal class ModuleUninitializer : Stack
	{
		static object @lock = new object();

		internal static ModuleUninitializer _ModuleUninitializer;
        
        [SecuritySafeCritical]
		internal void AddHandler (EventHandler handler)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// lock on the static, since that is where new instances are registered.
				Monitor.Enter(@lock, ref lockTaken);
				// Prepares the handler ahead of time, so it is ready to run inside the constrained
				// region during unload.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}

		[SecurityCritical]
		static ModuleUninitializer ()
		{
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		ModuleUninitializer () : base()
		{
			EventHandler handler = new EventHandler(SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}


		[SecurityCritical]
		[PrePrepareMethodAttribute]
		void SingletonDomainUnload (object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				// Stack enumeration starts at the top, so the handler added last runs first. An
				// exception ends the loop and skips the remaining handlers, but the finally block
				// still releases the lock.
				foreach (EventHandler handler in this)
				{
					// allow exceptions to go unhandled
					handler(source, arguments);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}
}

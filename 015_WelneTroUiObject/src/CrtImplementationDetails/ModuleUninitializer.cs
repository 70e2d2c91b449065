/*
 * Keeps one shared stack of cleanup handlers and runs them when the current AppDomain unloads or
 * the process exits. The static constructor creates the lock and the single instance. That
 * instance's constructor subscribes one method to both events. AddHandler pushes handlers under
 * the lock, and the unload method walks the stack under the same lock. Stack enumerates from the
 * top, so the last handler added runs first.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

namespace CrtImplementationDetails
{
	internal class ModuleUninitializer : Stack
	{
		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool firstIteration = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// The ref overload sets firstIteration only once the lock is held, so the finally
				// releases only a lock that was actually taken.
				System.Threading.Monitor.Enter(ModuleUninitializer.@lock, ref firstIteration);
				RuntimeHelpers.PrepareDelegate(handler);
				this.Push(handler);
			}
			finally
			{
				if (firstIteration)
				{
					System.Threading.Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}

		[SecurityCritical]
		static ModuleUninitializer()
		{
			ModuleUninitializer.@lock = new object();
			ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
		}

		private static object @lock;

		internal static ModuleUninitializer _ModuleUninitializer;

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// One delegate serves both events, so the handlers can run once for DomainUnload and
			// again for ProcessExit.
			EventHandler value = new EventHandler(this.SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += value;
			AppDomain.CurrentDomain.ProcessExit += value;
		}

		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool firstIteration = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				System.Threading.Monitor.Enter(ModuleUninitializer.@lock, ref firstIteration);
				IEnumerator enumerator = this.GetEnumerator();
				try
				{
					// Each handler receives the sender and arguments of the event that fired.
					while (enumerator.MoveNext())
					{
						((EventHandler)enumerator.Current)(source, arguments);
					}
				}
				finally
				{
					IEnumerator enumerator2 = enumerator;
					IDisposable disposable = enumerator2 as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (firstIteration)
				{
					System.Threading.Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}
	}
}

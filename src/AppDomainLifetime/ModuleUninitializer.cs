/*
 * Runs registered cleanup handlers when the application domain unloads or the process exits. A
 * single static instance subscribes one method to both events and keeps the handlers on a stack,
 * so the most recently added handler runs first. Adding and running handlers take the same static
 * lock, so no handler is pushed while the stack is being enumerated.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace AppDomainLifetime {
	internal class ModuleUninitializer : Stack
	{
		private static object @lock;
		internal static ModuleUninitializer _ModuleUninitializer;

		[SecurityCritical]
		static ModuleUninitializer()
		{
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler ev = new EventHandler(SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += ev;
			AppDomain.CurrentDomain.ProcessExit += ev;
		}

		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				// lockTaken becomes true only once the lock is held, so the finally block releases
				// only a lock that was taken; if a handler throws, the remaining handlers are
				// skipped but the lock is still released.
				Monitor.Enter(@lock, ref lockTaken);
				foreach (EventHandler handler in this)
					handler(source, arguments);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(@lock);
			}
		}

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				Monitor.Enter(@lock, ref lockTaken);
				RuntimeHelpers.PrepareDelegate(handler);
				this.Push(handler);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(@lock);
			}
		}
	}

	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}

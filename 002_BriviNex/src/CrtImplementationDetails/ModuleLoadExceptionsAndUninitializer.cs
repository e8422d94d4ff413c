/*
 * Supports error reporting and cleanup for a native C++ module hosted in the managed runtime. Two
 * serializable exception types report module load failures. The second one keeps a nested
 * exception, raised while the primary failure was being handled, alongside the inner exception.
 * ModuleUninitializer is a single process-wide stack of cleanup handlers: AddHandler pushes under
 * a static lock, and the one instance created by the static constructor runs every stored handler
 * when the application domain unloads or the process exits.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
	[Serializable]
	internal class ModuleLoadException : Exception
	{

		/// <summary>
		/// Message text for the case where handling the primary load failure itself threw.
		/// </summary>
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		public ModuleLoadException(string message) : base(message)
		{
		}

		public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
	
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{

		/// <summary>
		/// The placeholders are, in order: the exception type, the message, the primary (inner)
		/// exception text and the nested exception text.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private Exception nestedException;

		protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			// Restores the nested exception from the "NestedException" entry written by
			// GetObjectData, so both sides must use the same key.
			this.nestedException = (Exception)info.GetValue("NestedException", typeof (Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			this.NestedException = nestedException;
		}

		public Exception NestedException
		{
			get
			{
				return this.nestedException;
			}
			set
			{
				this.nestedException = value;
			}
		}

		public override string ToString()
		{
			string innerExceptionString;
			// A null inner exception, nested exception or message becomes an empty string, so the
			// output keeps every section marker even when a part is missing.
			if (this.InnerException != null)
				innerExceptionString = this.InnerException.ToString();
			else
				innerExceptionString = string.Empty;
			string nestedExceptionString;
			if (this.NestedException != null)
				nestedExceptionString = this.NestedException.ToString();
			else
				nestedExceptionString = string.Empty;
			string str = string.Format(formatString, (object)this.GetType(), (object)(this.Message != null ? this.Message : string.Empty), (object)(innerExceptionString != null ? innerExceptionString : string.Empty), (object)(nestedExceptionString != null ? nestedExceptionString : string.Empty));
			GC.KeepAlive((Object)this);
			return str;
		}

		[SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Stored with declared type Exception so the deserializing constructor can read it
			// back as that type.
			info.AddValue("NestedException", (object)this.NestedException, typeof (Exception));
			GC.KeepAlive((Object)this);
		}
	}
	
	internal class ModuleUninitializer : System.Collections.Stack
	{

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			// Passing lockTaken by reference means the finally calls Monitor.Exit only if the lock
			// was actually acquired.
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
				// Prepares the handler ahead of time so SingletonDomainUnload can run it from its
				// constrained region without preparing it at unload time.
				RuntimeHelpers.PrepareDelegate((Delegate)handler);
				this.Push((object)handler);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(ModuleUninitializer.@lock);
			}
		}

		[SecurityCritical]
		static ModuleUninitializer()
		{
			ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// One delegate serves both events, so the stored handlers run once for each event
			// raised. The stack is not cleared after a run.
			EventHandler eventHandler = new EventHandler(this.SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += eventHandler;
			AppDomain.CurrentDomain.ProcessExit += eventHandler;
		}

		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
				System.Collections.IEnumerator enumerator = this.GetEnumerator();
				try
				{
					// Stack enumeration yields the most recently pushed handler first, so cleanup
					// runs in reverse order of registration. A handler that throws stops the rest,
					// but the finally still releases the lock.
					while (enumerator.MoveNext())
						((EventHandler)enumerator.Current).Invoke(source, arguments);
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(ModuleUninitializer.@lock);
			}
		}

		/// <summary>
		/// A static lock shared by AddHandler and SingletonDomainUnload.
		/// </summary>
		private static object @lock = new object();
		internal static ModuleUninitializer _ModuleUninitializer;
	}
}

/*
 * Defines exceptions for a module that fails to load, plus a process-wide stack of shutdown
 * callbacks. ModuleLoadExceptionHandlerException carries a nested exception beside the usual inner
 * one, keeps it through serialization under the key "NestedException", and prints both in
 * ToString. ModuleUninitializer is one static instance that runs the handlers added to it when the
 * application domain unloads or the process exits. A single shared lock guards both adding and
 * running handlers.
 */
using System;
using System.Runtime.Serialization;

namespace b
{
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(
          SerializationInfo info,
          StreamingContext context )
          : base( info, context )
        {
        }

        public ModuleLoadException(
          string message,
          Exception innerException )
          : base( message, innerException )
        {
        }

        public ModuleLoadException(
          string message )
          : base( message )
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Restores the nested exception written by GetObjectData; both places must use the same
        /// key.
        /// </summary>
        protected ModuleLoadExceptionHandlerException(
          SerializationInfo info,
          StreamingContext context )
          : base( info, context )
        {
            NestedException = (Exception)info.GetValue( "NestedException", typeof( Exception ) );
        }

        public ModuleLoadExceptionHandlerException(
          string message,
          Exception innerException,
          Exception nestedException )
          : base( message, innerException )
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            set
            {
                m_nestedException = value;
            }
            get
            {
                return m_nestedException;
            }
        }

        /// <summary>
        /// Fills formatString with {0} type, {1} message, {2} inner exception text and {3} nested
        /// exception text. A missing value becomes an empty string, so its start and end markers
        /// appear with nothing between them.
        /// </summary>
        public override string ToString()
        {
            string innerExceptionString;
            string nestedExceptionString;

            if (InnerException != null)
            {
                innerExceptionString = InnerException.ToString();
            }
            else
            {
                innerExceptionString = String.Empty;
            }

            if (NestedException != null)
            {
                nestedExceptionString = NestedException.ToString();
            }
            else
            {
                nestedExceptionString = String.Empty;
            }

            String ret = String.Format( formatString, new object[]{
							GetType(),
							Message != null ? Message : String.Empty,
							innerExceptionString != null ? innerExceptionString : String.Empty,
							nestedExceptionString != null ? nestedExceptionString : String.Empty
						} );
            GC.KeepAlive( this );
            return ret;
        }

        /// <summary>
        /// Writes the nested exception after the base data, so the protected constructor can read
        /// it back on deserialization.
        /// </summary>
        [System.Security.SecurityCritical]
        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );
            info.AddValue( "NestedException", NestedException, typeof( Exception ) );
            GC.KeepAlive( this );
        }

        Exception m_nestedException = null;

        private const string formatString =
          "\n"
        + "{0}: {1}"
        + "\n--- Start of primary exception ---\n"
        + "{2}"
        + "\n--- End of primary exception ---\n"
        + "\n--- Start of nested exception ---\n"
        + "{3}"
        + "\n--- End of nested exception ---\n";
    }

    /// <summary>
    /// A Stack of EventHandler objects. Because Stack enumerates the last pushed item first,
    /// handlers run in reverse order of their AddHandler calls.
    /// </summary>
    internal class ModuleUninitializer : System.Collections.Stack
    {
        static object _lock = new object();

        [System.Security.SecuritySafeCritical]
        internal void AddHandler( EventHandler handler )
        {
            // Lock the instance.
            bool haveLock = false;

            // PrepareDelegate prepares the handler for use in a constrained region. The
            // Monitor.Enter overload with haveLock lets the finally block release the lock only
            // when it was actually taken.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter( _lock, ref haveLock );
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate( handler );
                this.Push( handler );
            }
            finally
            {
                if (haveLock == true)
                    System.Threading.Monitor.Exit( _lock );
            }
        }

        // The singleton ModuleUninitializer instance
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        /// <summary>
        /// Subscribes one handler to both DomainUnload and ProcessExit, so either event runs the
        /// stored handlers.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handlerTransform = new EventHandler( SingletonDomainUnload );

            // Register handlers for domain events we're concerned with
            AppDomain.CurrentDomain.DomainUnload += handlerTransform;
            AppDomain.CurrentDomain.ProcessExit += handlerTransform;
        }

        [System.Security.SecurityCritical]
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        private void SingletonDomainUnload( object source, EventArgs arguments )
        {
            // Lock the instance.
            bool haveLock = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter( _lock, ref haveLock );
                // Handlers stay on the stack after running. An exception from one handler ends the
                // loop, and the finally block still releases the lock.
                System.Collections.IEnumerator moduleHandles = this.GetEnumerator();

                while (moduleHandles.MoveNext())
                {
                    ( (EventHandler)moduleHandles.Current ).Invoke( source, arguments );
                }
            }
            finally
            {
                if (haveLock == true)
                    System.Threading.Monitor.Exit( _lock );
            }
        }
    }
}

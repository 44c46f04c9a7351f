/*
 * Defines an exception for a module that fails to load, a subtype that also carries a second
 * exception raised while the first was being handled, and a singleton stack that runs registered
 * cleanup handlers when the application domain unloads or the process exits. The static
 * constructor builds the only instance. Its private constructor subscribes one method to both
 * shutdown events. AddHandler pushes handlers under a shared lock, and at shutdown they run under
 * that same lock in stack order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;


namespace vc.cppcli.modopts
{
    class ThisPointer
    {
    }
}



namespace b
{
    [Serializable]
    class ModuleLoadException : Exception
    {
        public ModuleLoadException(String message)
            : base(message)
        {
        }

        public ModuleLoadException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info,
                     System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Message text for a failure that happens after the primary exception that stopped the
        /// module from loading.
        /// </summary>
        public const String Nested =
             "A nested exception occurred after the primary exception that caused the "
           + "C++ module to fail to load.\n";
    }


    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public ModuleLoadExceptionHandlerException(
            String message,
            Exception innerException,
            Exception nestedException)
            : base(message, innerException)
        {
            // The primary failure travels as InnerException, while this second one is kept in its
            // own field.
            NestedException = nestedException;
        }

        protected ModuleLoadExceptionHandlerException(
           System.Runtime.Serialization.SerializationInfo info,
           System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Reads the value GetObjectData stores under the same "NestedException" key, so the
            // two key strings must stay identical.
            NestedException =
                (Exception)info.GetValue("NestedException", typeof(Exception));
            // Keeps this object reachable until the constructor finishes.
            GC.KeepAlive(this);
        }

        public Exception NestedException
        {
            get
            {
                return nestedException;
            }

            set
            {
                nestedException = value;
            }
        }

        public override String ToString()
        {
            // Substitutes empty text when an exception is absent, so the matching section of the
            // format string is left blank.
            String innerExceptionString =
            InnerException != null
                ? InnerException.ToString()
                : String.Empty;
           
            String nestedExceptionString =
                NestedException != null
                    ? NestedException.ToString()
                    : String.Empty;
            // Fills formatString with {0} the runtime type, {1} the message, {2} the primary
            // exception text and {3} the nested exception text.
            String result = String.Format(
                formatString
                , GetType()
                , Message ?? String.Empty
                , innerExceptionString ?? String.Empty
                , nestedExceptionString ?? String.Empty
            );
            GC.KeepAlive(this);
            return result;
        }

        [SecurityCritical]
        override public void GetObjectData(
                            System.Runtime.Serialization.SerializationInfo info,
                            System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Adds the nested exception to the serialized data; without this line the
            // deserializing constructor would find no value for the key.
            info.AddValue("NestedException", NestedException, typeof(Exception));
            GC.KeepAlive(this);
        }

        private Exception nestedException;
        private const String formatString = "\n"
                                          + "{0}: {1}\n"
                                          + "--- Start of primary exception ---\n"
                                          + "{2}\n"
                                          + "--- End of primary exception ---\n"
                                          + "\n"
                                          + "--- Start of nested exception ---\n"
                                          + "{3}\n"
                                          + "--- End of nested exception ---\n";
    }


    // One ModuleUninitializer instance is created in the .cctor singleton.
    class ModuleUninitializer : System.Collections.Stack
    {
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
           // Monitor.Enter sets lockTaken only once the lock is actually held, so the finally
           // block releases only a lock this call owns.
           bool lockTaken = false;
            try 
            {
                Monitor.Enter(@lock, ref lockTaken);
                // Prepares the handler ahead of time, so running it during shutdown does not first
                // require compiling it.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally 
            {
                if (lockTaken) Monitor.Exit(@lock);
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // Because the instance constructor is private, this is the only place an instance is
            // created.
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler singletonHandler =
                   new EventHandler(SingletonDomainUnload);
            // The same handler is attached to both events, so cleanup runs on domain unload and on
            // process exit.
            AppDomain.CurrentDomain.DomainUnload +=
                singletonHandler;
            AppDomain.CurrentDomain.ProcessExit +=
                singletonHandler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            bool lockTaken = false;
            try 
            {
                Monitor.Enter(@lock, ref lockTaken);
                // Enumerating a Stack yields the most recently pushed item first. For example, if
                // A is added and then B, B runs before A.
                foreach (EventHandler handler in this)
                {
                    // Any exceptions inside the handler are going to cause
                    // the remaining handlers to be skipped -- that's ok.
                    handler(source, arguments); 
                }
            }
            finally 
            {
                if (lockTaken) Monitor.Exit(@lock);
            }
        }

        static internal ModuleUninitializer _ModuleUninitializer;
        /// <summary>
        /// AddHandler and SingletonDomainUnload share this lock, so no handler can be pushed while
        /// the stack is being enumerated.
        /// </summary>
        static private object @lock = new object();
    }
}

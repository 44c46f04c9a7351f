/*
 * Base exception for the PnID layer; its three constructors pass the message and inner exception
 * straight to System.Exception.
 */
using System;

namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDException : Exception
    {
        public PnIDException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public PnIDException(string message) : base(message)
        {
        }

        public PnIDException()
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// The C++ support library's marshalling context (msclr::interop::marshal_context), compiled into this module as its
// templates are: native copies of managed strings that live until the context is disposed.
namespace msclr.interop
{
    internal sealed unsafe class marshal_context : IDisposable
    {
        private readonly List<IntPtr> m_allocations = new List<IntPtr>();

        /// <summary>A native UTF-16 copy of the string, freed with the context.</summary>
        public char* marshal_as(string text)
        {
            IntPtr copy = Marshal.StringToHGlobalUni(text);
            m_allocations.Add(copy);
            return (char*)copy;
        }

        public void Dispose()
        {
            foreach (IntPtr copy in m_allocations)
                Marshal.FreeHGlobal(copy);
            m_allocations.Clear();
        }
    }
}

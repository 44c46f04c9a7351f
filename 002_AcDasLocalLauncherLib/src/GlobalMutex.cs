using System;
using System.Threading;

namespace AcDasLocalLauncherLib
{
    class GlobalMutex : IDisposable
    {
        private Mutex mMutex;
        private void InitMutex()
        {
            // create a new mutex ... a mutex is a nicely visible
            // (ie it's a .net not win32) way of creating a
            // multi-process (not just multi thread) exclusion section.
          
            string m_clsID = "Autodesk.AutoCAD.AcDasLocalLauncher";
            // The Global prefix makes the mutex visible across sessions, not only in the current
            // one.
            string appmutexName = String.Format("Global\\{{{0}}}", m_clsID);
            mMutex = new Mutex(false, appmutexName);
        }

        public bool mHasHandle = false;
        public GlobalMutex(int timeOut)
        {
            InitMutex();
            try
            {

                // Any negative timeout means waiting forever.
                if (timeOut < 0)
                {
                    mHasHandle = mMutex.WaitOne(Timeout.Infinite, false);

                }
                else
                {
                    mHasHandle = mMutex.WaitOne(timeOut, false);
                }

                if (mHasHandle == false)
                {
                    // Throwing here leaves mHasHandle false, so the constructor never returns
                    // without ownership.
                    throw new TimeoutException("Timeout waiting for exclusive access on SingleInstance");
                }
            }
            catch (AbandonedMutexException)
            {
                // OK, so the last app didn't exit cleanly (ie a crash)
                // still got it.
                mHasHandle = true;
            }
        }



        public void Dispose()
        {
            // The mutex is released only when owned, since releasing one not held throws.
            if (mMutex != null)
            {
                if (mHasHandle)
                    mMutex.ReleaseMutex();

                mMutex.Close();
            }
        }
    }
}

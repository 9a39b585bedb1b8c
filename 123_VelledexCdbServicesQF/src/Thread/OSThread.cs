using System;
using System.Threading;
using Velledex.CdbServices.QF.OOO;
using Velledex.CdbServices.QF.Interfaces;

namespace Velledex.CdbServices.QF.Thread
{
   public class OSThread : Object
   {
      protected   System.Threading.Thread _m_OSThread;
      private     EventWaitHandle _m_WaitHandle;

      /// <summary>
      /// Runs the scheduler until it reports the thread dead, blocking between passes, then calls
      /// End once.
      /// </summary>
      private static void THREAD_OSThread(object args)
      {
         IThread l_exec = (IThread)args;
         while (l_exec.Run())
         {
            l_exec.Wait();
         }
         l_exec.End();
      }

      public OSThread()
      {
         // Auto-reset: a Wake before Wait is not lost, and one Set releases one Wait.
         _m_WaitHandle = new AutoResetEvent(false);
         _m_OSThread = new System.Threading.Thread(THREAD_OSThread);
      }

      public override void Wake()
      {
         // If there is no next process, we will set to dirty
         _m_WaitHandle.Set();
      }

      public override void Wait()
      {
         _m_WaitHandle.WaitOne();
      }

      // The OBJECT MUST BE ALIVE FOR THE DURATION THE THREAD IN RUNNING
      public new void Start()
      {
         // This part see's if the thread is open, and allows the thread
         // base class to start
         base.Start();
         // The base start must come first so the thread is bound and its behaviour started before
         // the OS thread runs Run.
         _m_OSThread.Start(this);
      }
   }
}

using System;
using System.Collections.Generic;
using System.Threading;

namespace Lib
{
    /// <summary>
    /// One background thread that runs queued work items in order. The thread starts with the
    /// first item and is a background thread, so it never keeps the process alive. An item that
    /// throws is reported to onError and the queue goes on.
    /// </summary>
    public class BasicBackgroundWorker
    {
        private readonly Queue<Action> works = new Queue<Action>();
        private readonly ExceptionCallBack onError;
        private Thread thread;

        public BasicBackgroundWorker(ExceptionCallBack onError)
        {
            this.onError = onError;
        }

        public void EnqueueWork(Action work)
        {
            lock (works)
            {
                works.Enqueue(work);
                Monitor.Pulse(works);
                if (thread == null)
                {
                    thread = new Thread(run);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }

        private void run()
        {
            while (true)
            {
                Action work;
                lock (works)
                {
                    while (works.Count == 0)
                        Monitor.Wait(works);
                    work = works.Dequeue();
                }

                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    if (onError != null)
                        onError("Lib.BasicBackgroundWorker", ex);
                }
            }
        }
    }
}

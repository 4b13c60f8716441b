/*
 * Runs delegates one at a time on a single background thread, fed by a blocking priority queue of
 * sxExecutionRequest objects. Add wraps a delegate and its arguments in a request and queues it;
 * while the worker is suspended, the request is aborted at once instead. Start launches the
 * thread, which loops dequeuing and running requests, raising ExecutingItem before each one and
 * ItemExecuted after it. Dispose stops the loop by setting a flag and disposing the queue, which
 * wakes the blocked thread so it can exit and signal workerExitingEvent.
 */
using System;
using System.Threading;

namespace miviZo
{
    public class sxBackgroundWorker
    {
        /// <summary>
        /// Set by the worker thread after its loop ends; WaitOnWorkerThreadToExit waits on it.
        /// </summary>
        ManualResetEvent workerExitingEvent = new ManualResetEvent(false);
        sxBlockingQueue<sxExecutionRequest> queue;
        Thread worker;
        bool stopReading;
        bool started;
        bool suspended;
        object threadGuard = new object();
        object suspendGuard = new object();
        /// <summary>
        /// 0 while live and 1 once disposal has begun. It is changed with Interlocked so that only
        /// one Dispose call does the work.
        /// </summary>
        int disposeCount = 0;
        public sxBackgroundWorker()
        {
            queue = new sxBlockingQueue<sxExecutionRequest>();
            worker = new Thread(this.DoWork);
            worker.IsBackground = true;
        }

        public bool Started
        {
            get
            {
                return started;
            }
        }

        public event EventHandler<ExecutingEventArgs> ExecutingItem;
        public event EventHandler<ExecutingEventArgs> ItemExecuted;
        /// <summary>
        /// Handler exceptions are swallowed so a failing subscriber cannot end the worker loop.
        /// </summary>
        void FireExecutingItem(sxExecutionRequest r)
        {
            try
            {
                if(ExecutingItem!=null)
                    ExecutingItem(this, new ExecutingEventArgs(r));
            }
            catch { }
        }

        void FireItemExecuted(sxExecutionRequest r)
        {
            try
            {
                if (ItemExecuted != null)
                    ItemExecuted(this, new ExecutingEventArgs(r));
            }
            catch { }
        }

        public void Start()
        {
            lock (threadGuard)
            {
                // A Thread can be started only once, so repeated Start calls return here.
                if (started)
                    return;
                worker.Start();
                started = true;
            }
        }

        /// <summary>
        /// Suspension affects only Add; requests already in the queue still run.
        /// </summary>
        public void Suspend()
        {
            lock (suspendGuard)
            {
               suspended = true;
            }
        }

        public void Resume()
        {
            lock (suspendGuard)
            {
                suspended = false;
            }
        }

        public int Count
        {
            get
            {
                return queue.Count;
            }
        }

        public sxExecutionRequest Add(Delegate m, params object[] args)
        {
           
            // Taking suspendGuard makes the suspended check and the enqueue atomic with respect to
            // Suspend and Resume, so each request is either queued or aborted.
            lock (suspendGuard)
            {
                sxExecutionRequest r = new sxExecutionRequest(m, args);
                if (suspended)
                {
                    r.Abort();
                    return r;
                }
                queue.Enqueue(r);
                return r;
            }
        }

        public sxExecutionRequest Add(Delegate m, AsyncCallback callback, params object[] args)
        {

            lock (suspendGuard)
            {
                sxExecutionRequest r = new sxExecutionRequest(m, args);
                r.Callback = callback;
                if (suspended)
                {
                    r.Abort();
                    return r;
                }
                queue.Enqueue(r);
                return r;
            }
        }

        public void WaitOnWorkerThreadToExit(TimeSpan toWait)
        {
            workerExitingEvent.WaitOne(toWait, false);
        }

        public void Remove(Predicate<sxExecutionRequest> toRemove)
        {
            // Matching requests are dropped without being aborted, so their wait handles stay
            // unsignaled and their callbacks don't run.
            queue.RemoveAll(toRemove);
        }

        public void Clear()
        {
            // Unlike Remove, aborts every queued request before removing it, which signals its
            // wait handle and runs its callback.
            queue.RemoveAll((x) =>
            {
                x.Abort();
                return true;
            });
        }

        void DoWork()
        {
            while (!stopReading)
            {


                // Blocks until a request arrives or the queue is disposed; after disposal it
                // returns null.
                sxExecutionRequest r = queue.Dequeue();
                 
                // A null request means the queue was disposed, and a nonzero disposeCount means
                // disposal has begun. Either way nothing runs, and the loop re-checks stopReading.
                if (r == null || Volatile.Read(ref disposeCount) != 0)
                    continue;
                try
                {


                    FireExecutingItem(r);
                    // Run catches exceptions from the delegate itself; this catch covers the event
                    // raise and anything else.
                    r.Run();

                    


                }
                catch { }
                finally {

                    FireItemExecuted(r);
               
                
                }
            }

                workerExitingEvent.Set();
        }


        public void Dispose()
        {
            Dispose(true);
        }

        ~sxBackgroundWorker()
        {
            Dispose(false);
        }

        private void Dispose(bool managed)
        {
            // Only the caller that moves disposeCount from 0 to 1 continues; later or concurrent
            // calls see 1 and return.
            int oldCount = Interlocked.CompareExchange(ref disposeCount, 1, 0);
            if (oldCount == 1)
                return;

            try
            {
                DisposeBlockingQueue();
                OnDisposing(managed);
                if (managed)
                    GC.SuppressFinalize(this);
            }
            catch
            {
                // If disposal fails, the count goes back to 0 so that a later Dispose can try
                // again.
                Interlocked.Exchange(ref disposeCount, 0);
            }
        }

        /// <summary>
        /// Hook for subclasses, called during the single disposal with managed true from Dispose
        /// and false from the finalizer.
        /// </summary>
        protected virtual void OnDisposing(bool managed)
        {
        }

        private void DisposeBlockingQueue()
        {
            try
            {
                // The flag is set before the queue is disposed, so the woken worker, returning
                // from Dequeue with null, finds it set and leaves the loop.
                stopReading = true; 
                queue.Dispose();
            }
            catch (Exception) { }
        }
    }
}

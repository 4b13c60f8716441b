/*
 * Blocking producer/consumer queue built on PriorityQueue, using one lock object both for mutual
 * exclusion and for Monitor wait/pulse signalling. Producers enqueue with a priority and wake
 * waiters when the queue goes from empty to one item. Dequeue blocks until an item arrives or the
 * queue is disposed. A Hashtable records items added through TryEnqueueSingleItem, so duplicates
 * are rejected until those items leave the queue. After Dispose, writes are ignored and Dequeue
 * returns default.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;


namespace miviZo
{
    /// <summary>
    /// Adds no members; it exposes ConsumerSupplierQueue under IQueueReader, IQueueWriter and
    /// IDisposable.
    /// </summary>
    public class sxBlockingQueue<T> : ConsumerSupplierQueue<T>, IQueueReader<T>, IQueueWriter<T>, IDisposable
    { 
    }

   public  class ConsumerSupplierQueue<T> : IDisposable
    {


        public ConsumerSupplierQueue()
        {
            _queue = new PriorityQueue<T>();
            monitoredItems = new Hashtable();
        }

        public void RemoveAll(Predicate<T> condition)
        {
            if (disposed)
                return;
            lock (guard)
            {
                // DequeueWhere also clears the keys of the removed items.
                this.DequeueWhere(condition);
            }
        }
       
        public List<T> DequeueWhere(Predicate<T> condition)
        {
            if (disposed)
                return new List<T>();
            lock (guard)
            {
                List<T> items = this._queue.DequeueWhere(condition);
                foreach (T item in items)
                    if (item != null)
                        monitoredItems.Remove(item);
                return items;
            }
        }

        public void Enqueue(T item, int priority)
        {
            try
            {
                if (disposed)
                    return;
                lock (guard)
                {
                    this._queue.Enqueue(priority, item);
                    // Count is 1 only if the queue was empty before this call, which is the only
                    // time a consumer can be waiting in Dequeue.
                    if (this._queue.Count == 1)
                        Monitor.PulseAll(this.guard);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Keys are compared by Equals and GetHashCode. A null item makes the Hashtable throw, and
        /// the catch turns that into false.
        /// </summary>
        public bool TryEnqueueSingleItem(T item, int priority)
        {
            try
            {
                if (disposed)
                    return false;
                lock (guard)
                {
                    // Rejects an item already queued through this method. The key is cleared when
                    // Dequeue, DequeueWhere or RemoveAll takes it out, so it can be queued again.
                    if (this.monitoredItems.ContainsKey(item))
                        return false;
                    this.monitoredItems.Add(item, null);
                    this._queue.Enqueue(priority, item);
                    if (this._queue.Count == 1)
                        Monitor.PulseAll(this.guard);
                    return true;
                }
            }
            catch (Exception)
            { return false; }
        }

        public void Enqueue(T item)
        {
            this.Enqueue(item, 1);
        }

        public T Dequeue()
        {
            T obj = default(T);
            lock (this.guard)
            {
                // Loops because Monitor.Wait can return while the queue is still empty, for
                // example when another consumer took the pulsed item first or Dispose pulsed.
                while (this._queue.Count == 0 && !disposed)
                {
                    try { Monitor.Wait(this.guard); }
                   
                    catch { }
                }
                // After disposal, any remaining items are left in place and default(T) is
                // returned.
                if (disposed)
                    return obj;
                 obj = this._queue.Dequeue();
                if (obj != null && monitoredItems != null)
                {
                    monitoredItems.Remove(obj);
                }
              
                return obj;
            }
        }

        public int Count
        {
            get
            {
                lock (this.guard)
                {
                    return this._queue.Count;
                }
            }
        }
        volatile bool disposed;
        object guard = new object();
        PriorityQueue<T> _queue;
        public string Name;
        Hashtable monitoredItems;

        public void Dispose()
        {
            // disposed is set before pulsing, so each woken consumer leaves its wait loop and
            // returns default.
            disposed = true;
            lock (guard)
            {
                Monitor.PulseAll(guard);
            }
        }
    }
}

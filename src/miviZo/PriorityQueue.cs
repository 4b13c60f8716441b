/*
 * Thread-safe priority queue that keeps one FIFO Queue per integer priority inside a SortedList
 * ordered from highest to lowest priority. Enqueue finds or creates the bucket for a priority.
 * Dequeue takes from the bucket at index 0 and drops that bucket once it is empty. RemoveAll and
 * DequeueWhere rebuild every bucket, keeping the unmatched items in their order. A running counter
 * mirrors the total item count, and the mutating members lock a private guard object.
 */
using System;
using System.Collections.Generic;

namespace miviZo
{
    public class PriorityQueue<T> 
    {


        /// <summary>
        /// Total items over all buckets. Each add or remove adjusts it, so Count needs no walk over
        /// the buckets.
        /// </summary>
        int m_Count;
        SortedList<int, Queue<T>> list;
        object guard = new object();
        public PriorityQueue()
        {
            // DescendingComparer reverses integer order, so larger numbers come first.
            list = new SortedList<int, Queue<T>>(new DescendingComparer());
        }

        public void Enqueue(int priority, T value)
        {
            Queue<T> q;
            lock (guard)
            {
                // Example: Enqueue(1,a), Enqueue(5,b), Enqueue(1,c) gives buckets 5:[b] and
                // 1:[a,c], so Dequeue returns b, then a, then c.
                if (!list.TryGetValue(priority, out q))
                {
                    q = new Queue<T>();
                    list.Add(priority, q);
                }
                q.Enqueue(value);

                m_Count++;
            }
        }

       public void RemoveAll(Predicate<T> condition)
        {
            if(condition==null)
                return;
            lock (guard)
            {
                List<int> toBeRemove = new List<int>(); 
                // Each bucket is emptied and refilled with only the items the predicate rejects,
                // keeping their order. Empty bucket keys are collected and removed after the loop,
                // because removing from the SortedList while enumerating its Keys would throw.
                foreach(int i in list.Keys){
                   Queue<T> q= list[i];
                   T[] items = q.ToArray();
                   q.Clear();
                   foreach (T item in items)
                   { 
                       if(!condition(item))
                       {
                           q.Enqueue(item);
                       }
                       else 
                       {
                           m_Count--;
                       }
                   }
                   if (q.Count == 0)
                       toBeRemove.Add(i); 
                }
                
                foreach (int i in toBeRemove)
                {
                    list.Remove(i);
                }
            }
        }

        /// <summary>
        /// Filters the same way as RemoveAll, but returns the matched items in priority order:
        /// highest bucket first, FIFO within a bucket. A null predicate yields an empty list.
        /// </summary>
        public List<T> DequeueWhere(Predicate<T> condition)
        {
            List<T> ret = new List<T>();
            if (condition == null)
                return ret;
            lock (guard)
            {
                List<int> toBeRemove = new List<int>();
                foreach (int i in list.Keys)
                {
                    Queue<T> q = list[i];
                    T[] items = q.ToArray();
                    q.Clear();
                    foreach (T item in items)
                    {
                        if (!condition(item))
                        {
                            q.Enqueue(item);
                        }
                        else
                        {
                            ret.Add(item);
                            m_Count--;
                        }
                    }
                    if (q.Count == 0)
                        toBeRemove.Add(i);
                }

                foreach (int i in toBeRemove)
                {
                    list.Remove(i);
                }
            }
            return ret;
        }

        public void Enqueue(T value)
        {
            // Items without an explicit priority go in at 1, so they come after anything queued
            // with a higher number.
            Enqueue(1, value);
        }

        public T Dequeue()
        {
            lock (guard)
            {
                // An empty queue returns default(T) rather than throwing, so for reference types a
                // null result can't be told apart from a queued null.
                if(IsEmpty)
                    return default(T);
                T result = list.Values[0].Dequeue();
                // Dropping the emptied bucket keeps index 0 pointing at a bucket that still has
                // items.
                if (list.Values[0].Count == 0)
                    list.RemoveAt(0);
                m_Count--;
                return result;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return list.Count == 0 || list.Values[0].Count == 0;
            }
        }

        public int Count
        {
            get
            {
                return m_Count;
            }
        }

        public void Clear()
        {
            lock (guard)
            {
                foreach (Queue<T> q in list.Values)
                    q.Clear();
                list.Clear();
                m_Count = 0;
            }
        }
        /// <summary>
        /// Inverts the normal int order: Compare(5,1) returns -1, so 5 sorts before 1 and the
        /// highest priority lands at index 0.
        /// </summary>
        class DescendingComparer : IComparer<int>
        {

            #region IComparer<int> Members

            public int Compare(int x, int y)
            {
                if (x > y)
                {
                    return -1;
                }
                else if (x < y)
                    return 1;
                else
                    return 0;
            }

            #endregion
        };
    }
}

/*
 * Separate disposable write and read ends of a generic queue of items.
 */
using System;

namespace miviZo
{
    public interface IQueueWriter<T> : IDisposable
    {
        void Enqueue(T data);
    }

    public interface IQueueReader<T> : IDisposable
    {
        T Dequeue();
    }
}

/*
 * Tests sxBlockingQueue: Dequeue blocks until an item arrives, TryEnqueueSingleItem refuses an
 * item already queued, and Dispose releases a blocked reader.
 */
using System;
using System.Threading;
using miviZo;
using Xunit;

public class BlockingQueueTests
{
    /// <summary>
    /// Runs one Dequeue on a new thread and passes its result to got, so a test can tell whether it
    /// is still blocked.
    /// </summary>
    static Thread StartDequeue(IQueueReader<string> reader, Action<string> got)
    {
        var t = new Thread(() => got(reader.Dequeue()));
        t.Start();
        return t;
    }

    [Fact]
    public void DequeueBlocksUntilAnItemIsEnqueued()
    {
        var queue = new sxBlockingQueue<string>();
        string result = null;
        Thread t = StartDequeue(queue, s => result = s);
        // Join returning false after 200 ms means Dequeue is still waiting.
        Assert.False(t.Join(200));

        ((IQueueWriter<string>)queue).Enqueue("item");
        Assert.True(t.Join(5000));
        Assert.Equal("item", result);
    }

    [Fact]
    public void TryEnqueueSingleItemRefusesAQueuedItemUntilDequeued()
    {
        var queue = new sxBlockingQueue<string>();
        Assert.True(queue.TryEnqueueSingleItem("a", 1));
        Assert.False(queue.TryEnqueueSingleItem("a", 1));
        Assert.Equal(1, queue.Count);
        Assert.Equal("a", queue.Dequeue());
        Assert.True(queue.TryEnqueueSingleItem("a", 1));

        // RemoveAll and DequeueWhere free the item just as Dequeue does, so it can be queued again
        // after each.
        queue.RemoveAll(x => x == "a");
        Assert.True(queue.TryEnqueueSingleItem("a", 1));
        Assert.Equal(new[] { "a" }, queue.DequeueWhere(x => x == "a"));
        Assert.True(queue.TryEnqueueSingleItem("a", 1));
    }

    [Fact]
    public void DisposeReleasesABlockedDequeueAndDropsLaterWrites()
    {
        var queue = new sxBlockingQueue<string>();
        string result = "unset";
        Thread t = StartDequeue(queue, s => result = s);
        Assert.False(t.Join(200));

        queue.Dispose();
        Assert.True(t.Join(5000));
        Assert.Null(result);

        queue.Enqueue("late");
        Assert.False(queue.TryEnqueueSingleItem("late", 1));
        Assert.Equal(0, queue.Count);
        // This Dequeue runs on the test thread, so after Dispose it must return null at once
        // instead of blocking.
        Assert.Null(queue.Dequeue());
    }
}

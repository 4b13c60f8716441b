/*
 * Tests PriorityQueue ordering: higher priority numbers leave first, and equal priorities leave in
 * arrival order, also under RemoveAll, DequeueWhere and Clear.
 */
using miviZo;
using Xunit;

public class PriorityQueueTests
{
    [Fact]
    public void DequeuesHighestPriorityFirstThenInArrivalOrder()
    {
        var q = new PriorityQueue<string>();
        q.Enqueue(1, "a");
        q.Enqueue(5, "b");
        q.Enqueue(1, "c");
        Assert.Equal("b", q.Dequeue());
        Assert.Equal("a", q.Dequeue());
        Assert.Equal("c", q.Dequeue());
    }

    [Fact]
    public void RemoveAllAndDequeueWhereKeepTheOthersInOrder()
    {
        var q = new PriorityQueue<string>();
        foreach (var s in new[] { "a1", "x1", "a2" })
            q.Enqueue(1, s);
        foreach (var s in new[] { "x5", "b5" })
            q.Enqueue(5, s);

        // A null predicate removes nothing, and DequeueWhere(null) returns an empty result, so all
        // five items remain.
        q.RemoveAll(null);
        Assert.Empty(q.DequeueWhere(null));
        Assert.Equal(5, q.Count);

        // Matches come back in dequeue order, so "x5" at priority 5 precedes "x1" at priority 1.
        Assert.Equal(new[] { "x5", "x1" }, q.DequeueWhere(s => s.StartsWith("x")));
        Assert.Equal(3, q.Count);
        q.RemoveAll(s => s == "a1");
        Assert.Equal(2, q.Count);
        Assert.Equal("b5", q.Dequeue());
        Assert.Equal("a2", q.Dequeue());
        Assert.True(q.IsEmpty);
    }

    [Fact]
    public void ClearEmptiesAndEmptyDequeueGivesDefault()
    {
        var q = new PriorityQueue<string>();
        q.Enqueue("x");
        q.Enqueue(3, "y");
        q.Clear();
        Assert.Equal(0, q.Count);
        Assert.True(q.IsEmpty);
        // Dequeue on an empty queue returns default, null for strings, and leaves Count at 0.
        Assert.Null(q.Dequeue());
        Assert.Equal(0, q.Count);
    }
}

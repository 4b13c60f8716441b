/*
 * Tests sxBackgroundWorker from the caller's side. Added requests must run one at a time, in
 * arrival order, on one worker thread, and each wait handle signals when its request finishes.
 * ReturnValue gives the result or rethrows the call's exception. Other cases cover Suspend and
 * Resume, Clear versus Remove, and Add after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using miviZo;
using Xunit;

public class BackgroundWorkerTests
{
    [Fact]
    public void StartedWorkerRunsRequestsInArrivalOrderOnItsThread()
    {
        var worker = new sxBackgroundWorker();
        var order = new List<int>();
        var threads = new HashSet<int>();
        const int n = 2000;
        // Both countdowns start at n, so their Wait succeeds only if each event fired once per
        // request.
        var executing = new CountdownEvent(n);
        var executed = new CountdownEvent(n);
        worker.ExecutingItem += (s, e) => executing.Signal();
        worker.ItemExecuted += (s, e) => executed.Signal();
        var gate = new ManualResetEventSlim();
        Func<int, string, string> call = (i, text) =>
        {
            // The gate is set once and never reset, so only calls that start before the first Set
            // block here.
            gate.Wait(5000);
            order.Add(i);
            threads.Add(Thread.CurrentThread.ManagedThreadId);
            return text + i;
        };
        var callbackRan = new ManualResetEventSlim();
        worker.Start();

        var requests = new List<sxExecutionRequest>();
        // Waits up to five seconds for request i, then expects "r" followed by i, e.g. "r7" for i
        // = 7.
        void AssertDone(int i)
        {
            Assert.True(requests[i].AsyncWaitHandle.WaitOne(5000));
            Assert.True(requests[i].IsCompleted);
            Assert.Equal("r" + i, requests[i].ReturnValue);
        }
        // The first three queue up behind the gate; each later caller waits on its own request.
        for (int i = 0; i < n; i++)
        {
            // Only the last request uses the callback overload, so callbackRan shows whether that
            // callback fires.
            requests.Add(i < n - 1 ? worker.Add(call, i, "r") : worker.Add(call, r => callbackRan.Set(), i, "r"));
            if (i < 2)
                continue;
            gate.Set();
            AssertDone(i);
        }
        AssertDone(0);
        AssertDone(1);
        Assert.True(callbackRan.Wait(5000));
        Assert.True(executing.Wait(5000));
        Assert.True(executed.Wait(5000));
        Assert.Equal(n, order.Count);
        for (int i = 0; i < n; i++)
            Assert.Equal(i, order[i]);
        // One distinct thread id means all n calls ran on the same thread.
        Assert.Single(threads);
        Assert.DoesNotContain(Thread.CurrentThread.ManagedThreadId, threads);
        worker.Dispose();
    }

    [Fact]
    public void ExceptionFromTheCallComesBackUnwrapped()
    {
        var worker = new sxBackgroundWorker();
        worker.Start();
        Func<int> fails = () => throw new InvalidOperationException("boom");
        sxExecutionRequest r = worker.Add(fails);
        Assert.True(r.AsyncWaitHandle.WaitOne(5000));
        // Assert.Throws requires the exact type, so a wrapping or derived exception fails here.
        Assert.Equal("boom", Assert.Throws<InvalidOperationException>(() => r.ReturnValue).Message);
        worker.Dispose();
    }

    [Fact]
    public void SuspendedWorkerAbortsNewRequestsUntilResumed()
    {
        var worker = new sxBackgroundWorker();
        worker.Start();
        Func<int> one = () => 1;
        bool callbackRan = false;

        worker.Suspend();
        // callbackRan is checked as soon as Add returns, so while suspended the abort and its
        // callback happen inside Add itself.
        sxExecutionRequest aborted = worker.Add(one, r => callbackRan = true);
        Assert.True(callbackRan);
        Assert.True(aborted.IsAborted);
        Assert.Throws<OperationCanceledException>(() => aborted.ReturnValue);
        Assert.Equal(0, worker.Count);

        worker.Resume();
        sxExecutionRequest ran = worker.Add(one);
        Assert.True(ran.AsyncWaitHandle.WaitOne(5000));
        Assert.Equal(1, ran.ReturnValue);
        worker.Dispose();
    }

    [Fact]
    public void ClearAbortsQueuedRequestsAndRemoveDropsThemWithoutAborting()
    {
        var worker = new sxBackgroundWorker();
        Func<int> one = () => 1;
        sxExecutionRequest cleared = worker.Add(one);
        // The worker was never started, so the request is still queued when Clear aborts it and
        // signals its handle.
        worker.Clear();
        Assert.Equal(0, worker.Count);
        Assert.True(cleared.IsAborted);
        Assert.True(cleared.AsyncWaitHandle.WaitOne(0));

        sxExecutionRequest kept = worker.Add(one);
        sxExecutionRequest removed = worker.Add(one);
        // Remove drops the request without aborting it, so its wait handle stays unsignaled.
        worker.Remove(r => r == removed);
        Assert.Equal(1, worker.Count);
        Assert.False(removed.IsAborted);
        Assert.False(removed.AsyncWaitHandle.WaitOne(0));
        worker.Dispose();
    }

    [Fact]
    public void DisposedWorkerNeverRunsALaterRequest()
    {
        var worker = new sxBackgroundWorker();
        worker.Start();
        worker.Dispose();
        // Waiting for the thread to exit ensures the Add below meets a worker whose thread is
        // gone.
        worker.WaitOnWorkerThreadToExit(TimeSpan.FromSeconds(5));

        bool ran = false;
        Action act = () => ran = true;
        sxExecutionRequest r = worker.Add(act);
        Assert.False(r.AsyncWaitHandle.WaitOne(200));
        Assert.False(ran);
        Assert.Equal(0, worker.Count);
    }
}

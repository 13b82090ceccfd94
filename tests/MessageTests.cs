/*
 * Tests two message listeners. SubmoduleMessageListener queues messages and hands each one to the
 * handler registered for its own type or its nearest base type, with a cap on how many one
 * ProcessMessages call handles. AsyncMessageListener either answers on the caller's thread or
 * answers once from another thread. Queued messages wait untouched until ProcessMessages runs, and
 * ProcessMessages returns how many it handled.
 */
using System.Collections.Generic;
using System.Threading;
using CoreUtil;
using Xunit;

namespace CoreUtil.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// LoudPingMessage derives from PingMessage and OtherMessage only from SubmoduleMessage, so
        /// handler lookup up the base types can be checked.
        /// </summary>
        private class PingMessage : SubmoduleMessage { }
        private class LoudPingMessage : PingMessage { }
        private class OtherMessage : SubmoduleMessage { }

        [Fact]
        public void QueuedMessagesFindTheNearestHandlerUpTheirBaseTypes()
        {
            var listener = new SubmoduleMessageListener();
            var seen = new List<string>();
            // Both handlers are registered so LoudPingMessage must resolve to its nearest
            // ancestor, PingMessage, and not to the base.
            listener.RegisterHandler(typeof(PingMessage), m => seen.Add("ping:" + m.GetType().Name));
            listener.RegisterHandler(typeof(SubmoduleMessage), m => seen.Add("base:" + m.GetType().Name));

            listener.EnqueueMessage(new LoudPingMessage());
            listener.EnqueueMessage(new OtherMessage());
            Assert.Empty(seen);
            Assert.Equal(2, listener.ProcessMessages());
            Assert.Equal(new[] { "ping:LoudPingMessage", "base:OtherMessage" }, seen);

            // With the base handler gone, OtherMessage has no handler on its chain, so
            // ProcessMessage returns false.
            listener.UnregisterHandler(typeof(SubmoduleMessage));
            Assert.False(listener.ProcessMessage(new OtherMessage()));
            Assert.True(listener.ProcessMessage(new PingMessage()));
        }

        [Fact]
        public void ProcessMessagesHandlesAtMostTheCapPerCall()
        {
            var listener = new SubmoduleMessageListener();
            int handled = 0;
            listener.RegisterHandler(typeof(PingMessage), m => handled++);
            // Enqueues 5 more than the cap: the first call handles the cap, the second the
            // remaining 5, and the third returns 0.
            for (int i = 0; i < SubmoduleMessageListener.c_maxMessagesPerFrame + 5; i++)
                listener.EnqueueMessage(new PingMessage());

            Assert.Equal(SubmoduleMessageListener.c_maxMessagesPerFrame, listener.ProcessMessages());
            Assert.Equal(5, listener.ProcessMessages());
            Assert.Equal(0, listener.ProcessMessages());
            Assert.Equal(SubmoduleMessageListener.c_maxMessagesPerFrame + 5, handled);
        }

        [Fact]
        public void SynchronousListenerHandlesTheResponseOnTheCallersThread()
        {
            var listener = new AsyncMessageListener<PingMessage>(true);
            object data = null;
            int thread = 0;
            listener.HandlerData = "context";
            listener.HandlerFunc = (m, d) => { data = d; thread = Thread.CurrentThread.ManagedThreadId; };

            // In synchronous mode the handler runs at once on this thread, with HandlerData passed
            // as its second argument.
            listener.EnqueueMessage(new PingMessage());
            Assert.Equal("context", data);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);

            data = null;
            // Passing true queues the message, so the handler waits for ProcessMessages.
            listener.EnqueueMessage(new PingMessage(), true);
            Assert.Null(data);
            listener.ProcessMessages();
            Assert.Equal("context", data);
        }

        [Fact]
        public void TimerListenerHandlesItsOneResponseThenStops()
        {
            var listener = new AsyncMessageListener<PingMessage>(false);
            int handled = 0;
            var done = new ManualResetEventSlim();
            listener.HandlerFunc = (m, d) => { Interlocked.Increment(ref handled); done.Set(); };

            listener.EnqueueMessage(new PingMessage());
            Assert.True(done.Wait(5000));

            // After its one response the listener stops, so a second message left 700 ms still
            // leaves the count at 1.
            Thread.Sleep(300);
            listener.EnqueueMessage(new PingMessage());
            Thread.Sleep(700);
            Assert.Equal(1, handled);
        }
    }
}

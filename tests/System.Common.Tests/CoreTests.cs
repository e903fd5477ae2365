/*
 * Tests Dispatcher, Machine and the channel types. Machines run over iterators, where each step
 * appends to a log and then yields, so a log's length counts the steps run. Failing yields once
 * and throws on its second step. The tests check how many steps lazy and busy machines get per
 * Process call, and that finished machines leave the cyclic list. They also check how a step's
 * exception reaches the caller or a callback, and when a channel raises its set and changed
 * events.
 */
namespace System.Common.Tests
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Common.Core;
    using Xunit;

    public class CoreTests
    {
        /// <summary>
        /// Each MoveNext logs i and then yields; after count passes the iterator ends.
        /// </summary>
        private static IEnumerable Steps(List<int> log, int count)
        {
            for (int i = 0; i < count; i++)
            {
                log.Add(i);
                yield return null;
            }
        }

        private static IEnumerable Failing()
        {
            yield return null;
            throw new InvalidOperationException("step failed");
        }

        [Fact]
        public void DispatcherRunsMachinesAndJobs()
        {
            // With 5 seconds given, one Process call is expected to run all 50 busy steps.
            var dispatcher = new Dispatcher(TimeSpan.FromSeconds(5));
            var lazyLog = new List<int>();
            var busyLog = new List<int>();
            var lazy = new Machine(Steps(lazyLog, 3), MachineState.Lazy);
            var busy = new Machine(Steps(busyLog, 50), MachineState.Busy);
            var jobs = 0;
            dispatcher.AddCyclic(lazy);
            dispatcher.AddCyclic(busy);
            dispatcher.Add(() => jobs++);
            dispatcher.Add(() => jobs++);

            dispatcher.Process();
            Assert.Single(lazyLog);        // a lazy machine: one step per cycle
            Assert.Equal(50, busyLog.Count); // a busy one: extra steps while time is left
            Assert.Equal(2, jobs);

            // Cycle 1 logged 0, and cycles 2 and 3 log 1 and 2; cycle 4 finds the iterator ended
            // and marks the lazy machine ready.
            for (int i = 0; i < 4; i++) dispatcher.Process();
            Assert.Equal(3, lazyLog.Count);
            Assert.True(lazy.IsReady);
            // finished machines have left the cyclic list
            Assert.Throws<ArgumentOutOfRangeException>(() => dispatcher.RemoveCyclic(lazy));
            Assert.Throws<ArgumentOutOfRangeException>(() => dispatcher.RemoveCyclic(busy));
        }

        [Fact]
        public void MachineErrorReachesCallerOrCallback()
        {
            var dispatcher = new Dispatcher();
            dispatcher.AddCyclic(new Machine(Failing()));
            // The first Process runs the yield, and the second runs the throw, which leaves
            // Process unchanged because this machine has no callback.
            dispatcher.Process();
            Assert.Equal("step failed", Assert.Throws<InvalidOperationException>(() => dispatcher.Process()).Message);

            Exception reported = null;
            // With a callback, the exception is passed to it as e.Value and the machine ends ready
            // instead of throwing.
            var machine = new Machine(Failing(), MachineState.Lazy, (s, e) => reported = e.Value);
            machine.Process();
            machine.Process();
            Assert.True(machine.IsReady);
            Assert.IsType<InvalidOperationException>(reported);
        }

        [Fact]
        public void ChannelRaisesSetOnEveryWriteAndChangedOnlyOnChange()
        {
            var channel = new ChannelReadWriteT<int>();
            int set = 0, changed = 0;
            channel.SignalSet += (s, e) => set++;
            channel.SignalChanged += (s, e) => changed++;

            channel.SourceValueT = 5;
            // Writing the same value again raises SignalSet but not SignalChanged.
            channel.SourceValueT = 5;
            Assert.Equal(2, set);
            Assert.Equal(1, changed);

            channel.SourceError = "broken";   // same value, other error: a change
            Assert.Equal(2, changed);
            Assert.Equal(5, channel.SignalValueT);
            Assert.Equal("broken", channel.SignalError);

            // ChannelExtension.Comparer makes arrays compare by content: the change from null
            // counts, the identical second array does not, and the third does, 2 in all.
            var arrays = new ChannelReadWriteT<byte[]>(null, string.Empty, ChannelExtension.Comparer);
            int arrayChanges = 0;
            arrays.SignalChanged += (s, e) => arrayChanges++;
            arrays.SourceValueT = new byte[] { 1, 2 };
            arrays.SourceValueT = new byte[] { 1, 2 };
            arrays.SourceValueT = new byte[] { 1, 3 };
            Assert.Equal(2, arrayChanges);

            var lists = new ChannelReadWriteT<List<int>>();
            lists.SourceError = "no list";   // a reference type without a value takes an error
            Assert.Equal("no list", lists.SignalError);
        }
    }
}

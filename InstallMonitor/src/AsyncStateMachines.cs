/*
 * Groups three sealed int value-source classes that share one base class and the same five
 * interfaces; each constructor stores a caller-given state number and the id of the thread that
 * built it.
 */
using System.Diagnostics;
using System.Threading;

internal static class AsyncStateMachines
{
    /// <summary>
    /// Holds a public Result next to an index and an inner int source.
    /// </summary>
    internal sealed class IntStateOne : ValueSourceBase<int>, IStateFlags, IValueSource<int>, IStateSink, IResultHolder
    {
        int state;
        int current;
        int initialThreadId;
        int counter;
        public int Result;
        int index;
        IValueSource<int> source;

        [DebuggerHidden]
        public IntStateOne(int state)
        {
            this.state = state;
            // Records the managed id of the thread running the constructor, not of any later
            // caller.
            initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }

    /// <summary>
    /// Adds a public Total plus step and limit fields to the shared ints.
    /// </summary>
    internal sealed class IntStateTwo : ValueSourceBase<int>, IStateFlags, IValueSource<int>, IStateSink, IResultHolder
    {
        int state;
        int current;
        int initialThreadId;
        int counter;
        public int Total;
        int index;
        int step;
        IValueSource<int> source;
        int limit;

        [DebuggerHidden]
        public IntStateTwo(int state)
        {
            this.state = state;
            initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }

    /// <summary>
    /// Keeps only the four shared ints, with no result field or inner source.
    /// </summary>
    internal sealed class IntStateThree : ValueSourceBase<int>, IStateFlags, IValueSource<int>, IStateSink, IResultHolder
    {
        int state;
        int current;
        int initialThreadId;
        int counter;

        [DebuggerHidden]
        public IntStateThree(int state)
        {
            this.state = state;
            initialThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
}

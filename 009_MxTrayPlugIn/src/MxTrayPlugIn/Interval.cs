/*
 * Holds a TimeSpan clamped between fixed bounds and notifies subscribers when it is assigned. The
 * constructor sets the bounds before assigning the default through the clamping setter, so the
 * stored default is already in range. Reads and writes of the current value share one lock object,
 * while the event accessors synchronize on the instance itself. Handlers run after that lock is
 * released.
 */
namespace MxTrayPlugIn
{
    using System;
    using System.Runtime.CompilerServices;

    public class Interval : IRange<TimeSpan>
    {
        #region Data members

        private readonly TimeSpan defaultValue;

        private readonly TimeSpan minimumValue;

        private readonly TimeSpan maximumValue;

        /// <summary>
        /// Starts with a no-op handler so the setter can invoke the delegate without a null check.
        /// </summary>
        private EventHandler ValueChangedInternal = new EventHandler((sender, e) => { return; });

        private EventHandler ValueSetInternal = new EventHandler((sender, e) => { return; });

        private EventHandler ChangedInternal = new EventHandler((sender, e) => { return; });

        private TimeSpan interval;

        /// <summary>
        /// Guards only the interval field.
        /// </summary>
        private object criticalSection = new object();

        #endregion Data members

        #region Constructors

        public Interval(TimeSpan defaultValue, TimeSpan minimumValue, TimeSpan maximumValue)
        {
            // Bounds must be set before Actual, whose setter compares against them; the clamp
            // relies on minimumValue not exceeding maximumValue.
            this.minimumValue = minimumValue;
            this.maximumValue = maximumValue;
            this.Actual = defaultValue;
            // Copies the clamped value, so a default of 0 with a minimum of 5s gives a Default of
            // 5s.
            this.defaultValue = this.Actual;
        }

        #endregion Constructors

        #region Properties

        public TimeSpan Actual
        {
            get
            {
                TimeSpan result;
                lock (this.criticalSection) { result = this.interval; }
                return result;
            }

            set
            {
                // Out-of-range values re-enter the setter with the bound: with bounds 1s to 10s,
                // assigning 15s becomes a call with 10s, which stores it and raises the events
                // once.
                if (value < this.Minimum)
                {
                    this.Actual = this.Minimum;
                    return;
                }

                if (value > this.Maximum)
                {
                    this.Actual = this.Maximum;
                    return;
                }

                bool hasChanged = false;
                lock (this.criticalSection)
                {
                    if (this.interval != value)
                    {
                        this.interval = value;
                        hasChanged = true;
                    }
                }

                // Raised on every in-range assignment, even when the value is unchanged.
                this.ValueSetInternal(this, EventArgs.Empty);
                // ValueChanged and Changed fire together, and only when the stored value actually
                // differed.
                if (hasChanged)
                {
                    this.ValueChangedInternal(this, EventArgs.Empty);
                    this.ChangedInternal(this, EventArgs.Empty);
                }
            }
        }

        public TimeSpan Default
        {
            get
            {
                return this.defaultValue;
            }
        }

        public TimeSpan Minimum
        {
            get
            {
                return this.minimumValue;
            }
        }

        public TimeSpan Maximum
        {
            get { return this.maximumValue; }
        }

        #endregion Properties

        #region Events

        public event EventHandler ValueChanged
        {
            // Synchronized locks on this instance, not on criticalSection.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.ValueChangedInternal += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.ValueChangedInternal -= value; }
        }

        public event EventHandler ValueSet
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.ValueSetInternal += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.ValueSetInternal -= value; }
        }

        public event EventHandler Changed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.ChangedInternal += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.ChangedInternal -= value; }
        }

        #endregion Events
    }
}

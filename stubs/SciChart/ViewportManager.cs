// Stand-in for the SciChart WPF library (not available here): only the members this program calls.
using System;
using System.Threading;

namespace Abt.Controls.SciChart.Visuals
{
    public interface IViewportManager
    {
        /// <summary>Raised (on the thread that disposed it) when the last suspension ends.</summary>
        event EventHandler UpdatesResumed;

        bool IsSuspended { get; }

        /// <summary>Stops the surface from redrawing until the returned object is disposed; may be nested.</summary>
        IDisposable SuspendUpdates();
    }

    public class DefaultViewportManager : IViewportManager
    {
        private int _suspendCount;

        public event EventHandler UpdatesResumed;

        public bool IsSuspended
        {
            get { return Volatile.Read(ref _suspendCount) > 0; }
        }

        public IDisposable SuspendUpdates()
        {
            Interlocked.Increment(ref _suspendCount);
            return new Suspension(this);
        }

        private void Resume()
        {
            if (Interlocked.Decrement(ref _suspendCount) == 0)
            {
                var handler = UpdatesResumed;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        private sealed class Suspension : IDisposable
        {
            private DefaultViewportManager _owner;

            public Suspension(DefaultViewportManager owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = Interlocked.Exchange(ref _owner, null); // a second Dispose does nothing
                if (owner != null)
                    owner.Resume();
            }
        }
    }
}

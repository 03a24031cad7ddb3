// Stand-in for the SciChart WPF library (not available here): only the members this program calls.
using System;
using System.Windows;

namespace Abt.Controls.SciChart.Model.DataSeries
{
    public interface IDataSeries
    {
        /// <summary>Raised when points change or a redraw is requested; may come from any thread.</summary>
        event EventHandler DataSeriesChanged;

        int? FifoCapacity { get; set; }

        void Clear();

        void InvalidateParentSurface(RangeMode rangeMode);

        /// <summary>A copy of the points, oldest first, converted to double (used by the surface to draw).</summary>
        Point[] GetPoints();
    }

    public interface IDataSeries<TX, TY> : IDataSeries
    {
        void Append(TX x, TY y);
    }

    /// <summary>Points in append order; with FifoCapacity set the oldest points are dropped (ring buffer).</summary>
    public class XyDataSeries<TX, TY> : IDataSeries<TX, TY>
    {
        private readonly object _lock = new object();
        private TX[] _x = new TX[16];
        private TY[] _y = new TY[16];
        private int _start;
        private int _count;
        private int? _fifoCapacity;

        public event EventHandler DataSeriesChanged;

        public int? FifoCapacity
        {
            get { lock (_lock) return _fifoCapacity; }
            set
            {
                if (value.HasValue && value.Value < 1)
                    throw new ArgumentOutOfRangeException(nameof(value));
                lock (_lock)
                {
                    if (value == _fifoCapacity)
                        return;
                    _fifoCapacity = value;
                    if (value.HasValue)
                        Reallocate(value.Value); // keeps the newest points that fit
                }
                OnChanged();
            }
        }

        public void Append(TX x, TY y)
        {
            lock (_lock)
            {
                if (_count == _x.Length && _fifoCapacity.HasValue)
                {
                    // Full: the new point replaces the oldest one.
                    _x[_start] = x;
                    _y[_start] = y;
                    _start = (_start + 1) % _x.Length;
                }
                else
                {
                    if (_count == _x.Length)
                        Reallocate(_x.Length * 2);
                    int index = (_start + _count) % _x.Length;
                    _x[index] = x;
                    _y[index] = y;
                    _count++;
                }
            }
            OnChanged();
        }

        public void Clear()
        {
            lock (_lock)
            {
                Array.Clear(_x, 0, _x.Length);
                Array.Clear(_y, 0, _y.Length);
                _start = 0;
                _count = 0;
            }
            OnChanged();
        }

        public void InvalidateParentSurface(RangeMode rangeMode)
        {
            OnChanged();
        }

        public Point[] GetPoints()
        {
            lock (_lock)
            {
                var points = new Point[_count];
                for (int i = 0; i < _count; i++)
                {
                    int index = (_start + i) % _x.Length;
                    points[i] = new Point(Convert.ToDouble(_x[index]), Convert.ToDouble(_y[index]));
                }
                return points;
            }
        }

        // Copies the newest points (as many as fit) into new arrays of the given length. Caller holds the lock.
        private void Reallocate(int length)
        {
            int keep = Math.Min(_count, length);
            var x = new TX[length];
            var y = new TY[length];
            for (int i = 0; i < keep; i++)
            {
                int index = (_start + _count - keep + i) % _x.Length;
                x[i] = _x[index];
                y[i] = _y[index];
            }
            _x = x;
            _y = y;
            _start = 0;
            _count = keep;
        }

        private void OnChanged()
        {
            var handler = DataSeriesChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}

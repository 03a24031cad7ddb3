/*
 * A dialog window that holds a voltage sweep's start, end and step, plus a duration, and binds its
 * own controls to them. Each voltage setter rounds the input to three decimals and ignores changes
 * under 0.0001. It also drops any value that would make the span divided by the step exceed 512,
 * so the three fields stay consistent with one another. A rejected value raises no change
 * notification. OK marks the dialog accepted before closing, while Cancel only closes it.
 */
using System.Runtime.CompilerServices;
using System.Windows;

using Telerik.Windows.Controls;

namespace Thorlabs.Device.Plugin.View
{
    /// <summary>
    /// Interaction logic for SequenceSetting.xaml
    /// </summary>
    public partial class SequenceSetting : RadWindow, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The defaults give a span of 25 in steps of 5, which is 5 steps.
        /// </summary>
        private float _startV;
        private float _endV = 25;
        private float _stepV = 5;
        private double _duration = 200;

        public SequenceSetting()
        {
            InitializeComponent();
            // Using the window as its own data context lets the markup's bindings reach these
            // properties and hear PropertyChanged.
            this.DataContext = this;
        }
        public float StartV
        {
            get
            {
                return _startV;
            }
            set
            {
                // For example, 1.23456 becomes 1.235. With end 25 and step 5 the ratio is 23.765 /
                // 5 ≈ 4.75, so the value is accepted.
                float val = (float)System.Math.Round(value, 3);
                if (System.Math.Abs(this._startV - val) > 0.0001)
                {
                    if (IsNotOver(val, this._endV, this._stepV))
                    {
                        _startV = val;
                        NotifyPropertyChanged();
                    }
                }
            }
        }
        public float EndV
        {
            get
            {
                return _endV;
            }
            set
            {
                float val = (float)System.Math.Round(value, 3);
                if (System.Math.Abs(this._endV - val) > 0.0001)
                {
                    // The current start and step are checked with the new end. Start 0, step 5 and
                    // a new end of 3000 give 600 steps, so the end keeps its old value.
                    if (IsNotOver(this._startV, val, this._stepV))
                    {
                        _endV = val;
                        NotifyPropertyChanged();
                    }
                }
            }
        }
        public float StepV
        {
            get
            {
                return _stepV;
            }
            set
            {
                // When start equals end the span is zero, so the width test below refuses every
                // positive step.
                float val = (float)System.Math.Round(value, 3);
                // A step wider than the whole span, or one that would exceed the step limit, is
                // ignored.
                if (val > System.Math.Abs(this._startV - this._endV) || !IsNotOver(this._startV, this._endV, val))
                {
                    return;
                }
                if (System.Math.Abs(this._stepV - val) > 0.0001)
                {
                    _stepV = val;
                    NotifyPropertyChanged();
                }
            }
        }
        public double Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                // Unlike the voltages, the duration is neither rounded nor bounded, and it is
                // compared exactly.
                if (this._duration != value)
                {
                    this._duration = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before Close so the dialog ends as accepted; Cancel leaves it
            // unchanged.
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private bool IsNotOver(float start, float end, float step)
        {
            // The step count is the span divided by the step's size. Start 0, end 25, step 5 gives
            // 5, and anything above 512 is rejected. A zero step divides to infinity or NaN, and
            // both fail the test.
            return System.Math.Abs(start - end) / System.Math.Abs(step) <= 512;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter raises the event
        /// for itself.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") =>
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}

/*
 * Represents one step of a voltage sequence, with an index, a voltage and a duration, as a
 * bindable object. The Voltage and Duration setters silently ignore values outside their allowed
 * ranges. A voltage change that is accepted is passed to the Updated delegate with the item's
 * Index. FromCsv builds an item from a single comma-separated line.
 */
using System;
using Prism.Mvvm;
using Thorlabs.Device.Shared.Helper;

namespace Thorlabs.Device.Plugin.Model
{
    /// <summary>
    /// Receives the item's Index and the voltage after rounding.
    /// </summary>
    public delegate void ItemUpdated(ushort index, float vol);

    public class SeqItem : BindableBase
    {
        /// <summary>
        /// A public delegate field that may be null; it is checked before each call.
        /// </summary>
        public ItemUpdated Updated;
        public ushort Index { get; set; }

        private float _voltage;

        public float Voltage
        {
            get
            {
                return _voltage;
            }
            set
            {
                // Rounds to 3 decimals, then accepts only values from 0 to 25 inclusive; for
                // example, 25.0004 becomes 25.0 and is accepted, while 25.01 is dropped without an
                // exception or callback.
                float rounded = (float)Math.Round(value, 3);
                if (_voltage != rounded && rounded >= 0.0f && rounded <= 25.0f)
                {
                    SetProperty(ref _voltage, rounded);
                    if (Updated != null)
                    {
                        Updated(Index, rounded);
                    }
                }
            }
        }

        private uint _duration;

        public uint Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                // Only values from 150 to 600 inclusive are accepted; anything else leaves the old
                // value, which starts at 0.
                if (_duration != value && value >= 150 && value <= 600)
                {
                    SetProperty(ref _duration, value);
                }
            }
        }

        private bool isSelected = false;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if(isSelected != value)
                {
                    SetProperty(ref isSelected, value);
                }
            }
        }

        public ushort DisplayIndex
        {
            // One-based index for display; an Index of 65535 wraps to 0 through the ushort cast.
            get { return (ushort)(Index + 1); }
        }

        // csv格式为Index,voltage,duration<EOL>
        public static SeqItem FromCsv(string csvLine)
        {
            // Updated is still null while the initializer runs, so parsing raises no callback, and
            // an out-of-range voltage or duration stays at 0 instead of throwing. Convert.ToSingle
            // uses the current culture. A line with fewer than three fields, or with unparsable
            // numbers, is logged and rethrown as an exception whose message is only the quoted
            // line.
            try
            {
                string[] value = csvLine.Split(',');
                SeqItem item = new SeqItem
                {
                    Index = Convert.ToUInt16(value[0]),
                    Voltage = Convert.ToSingle(value[1]),
                    Duration = Convert.ToUInt16(value[2])
                };

                return item;
            }
            catch (Exception e)
            {
                LogHelper.Error(e.Message);
                throw new Exception("'" + csvLine + "'");
            }
        }
    }
}

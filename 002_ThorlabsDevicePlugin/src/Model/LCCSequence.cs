/*
 * Keeps an editable, UI-bound list of voltage steps and plays it on the device with software
 * timing. Editing methods change Items and then call UpdateAddDeleteStatus to re-raise the
 * step-count flags. Start enables the output, selects modulation mode and runs SequenceTask on a
 * worker task. That task writes each step's voltage through the data service and holds it for the
 * step's Duration in milliseconds. Stop cancels the run's token and pulses _lockObject, the
 * monitor both sides share, to cut the current hold short.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Prism.Events;
using Prism.Mvvm;

using CommonServiceLocator;

using Thorlabs.Device.Plugin.Common;
using Thorlabs.Device.Plugin.Localization;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shared.Helper;

namespace Thorlabs.Device.Plugin.Model
{
    public class LCCSequence : BindableBase
    {
        private LCCDataService _dataService;
        private readonly ObservableCollection<SeqItem> _items = new ObservableCollection<SeqItem>();
        public ObservableCollection<SeqItem> Items
        {
            get
            {
                return _items;
            }
        }

        private SeqItem _selectedItem;
        public SeqItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                SetProperty(ref _selectedItem, value);
            }
        }

        /// <summary>
        /// Add stops growing the list at 2501 steps and IsNotMaxSteps compares against it;
        /// AddSequence and SetSequence do not check it.
        /// </summary>
        private const int MaxSize = 2501;
        /// <summary>
        /// Value 1 means cycle mode. The setter re-raises IsCycleMode even when the value is
        /// unchanged.
        /// </summary>
        private ushort _seqMode = 0;
        public ushort SeqMode
        {
            get
            {
                return _seqMode;
            }
            set
            {
                if(_seqMode != value)
                {
                    SetProperty(ref _seqMode, value);
                }
                OnPropertyChanged("IsCycleMode");
            }
        }
        public bool IsCycleMode
        {
            get
            {
                return _seqMode == 1;
            }
        }

        public bool IsRunningWithCycle
        {
            get
            {
                return false == isStopped && true == IsCycleMode;
            }
        }

        private uint _cycleNumber = 0;
        public uint CycleNumber
        {
            get
            {
                return _cycleNumber;
            }
            set
            {
                if(_cycleNumber != value)
                {
                    SetProperty(ref _cycleNumber, value);
                }
            }
        }

        /// <summary>
        /// UpdateAddDeleteStatus sets this to true on every list change; this class never sets it
        /// back.
        /// </summary>
        public bool ZoomChange = false;
        /// <summary>
        /// Duration in milliseconds given to steps made by Add().
        /// </summary>
        private uint _intervals = 10;
        public uint Intervals
        {
            get
            {
                return _intervals;
            }
            set
            {
                if(_intervals != value)
                {
                    SetProperty(ref _intervals, value);
                }
            }
        }

        private bool isStopped = true;
        public bool IsStopped
        {
            get
            {
                return isStopped;
            }
            set
            {
                if (isStopped != value)
                {
                    SetProperty(ref isStopped, value);
                    OnPropertyChanged("IsRunningWithCycle");
                }
            }
        }

        private CancellationTokenSource _tokenSource;

        private static PluginLocalizationService localizationService = PluginLocalizationService.GetInstance();
        private IEventAggregator _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

        /// <summary>
        /// Monitor the sequence thread waits on during each step, so Stop's Pulse can end a hold
        /// early.
        /// </summary>
        private readonly object _lockObject = new object();
        
        private uint _countDownCycle = 0;
        public uint CountDownCycle
        {
            get
            {
                return _countDownCycle;
            }
            set
            {
                SetProperty(ref _countDownCycle, value);
            }
        }

        private Task _softSequenceTask = null;

        public LCCSequence(LCCDataService dataService)
        {
            _dataService = dataService;
            IsStopped = true;
        }

        /// <summary>
        /// Lowers SeqMode by one, writing fields directly and raising their notifications
        /// afterwards. A mode of 0 stays 0, going 0 to 1 to 0, and forces CycleNumber to 1; a mode
        /// of 2 becomes 1, turning cycle mode on.
        /// </summary>
        public void Init()
        {
            uint time = 150;
            if(_seqMode == 0)
            {
                _seqMode = 1;
                _cycleNumber = 1;
            }
            _seqMode -= 1;
            
            OnPropertyChanged("SeqMode");
            OnPropertyChanged("CycleNumber");
            OnPropertyChanged("IsCycleMode");

            // time is fixed at 150, so the test is false and Intervals always becomes 150.
            Intervals = time > 150 ? time / 1000 : 150;

            _items.Clear();
        }
        
        /// <summary>
        /// Appends a step with voltage 1 and the current Intervals, numbered Count + 1, and selects
        /// it; with 3 steps the new one gets 4.
        /// </summary>
        public void Add()
        {
            if (_items.Count >= MaxSize)
            {
                return;
            }
            int count = _items.Count + 1;
            SeqItem item = new SeqItem() { Index = (ushort)count, Voltage = 1, Duration = Intervals };
            this._items.Add(item);
            SelectedItem = item;
            this.UpdateAddDeleteStatus();
        }

        /// <summary>
        /// Unlike Add(), this neither selects the new step nor calls UpdateAddDeleteStatus.
        /// </summary>
        public void Add(float vol, uint duration)
        {
            if (_items.Count >= MaxSize)
            {
                return;
            }
            int count = _items.Count + 1;
            this._items.Add(new SeqItem() { Index = (ushort)count, Voltage = vol, Duration = duration });
        }

        /// <summary>
        /// Deletes the selected step by shifting Voltage and Duration of each later step down one
        /// place and dropping the last item, so Index stays 1 to n without renumbering. With 4
        /// steps and the second selected, positions 1 and 2 take the third and fourth values and
        /// the fourth item goes.
        /// </summary>
        public void Remove()
        {
            if (_items.Count == 0)
            {
                return;
            }

            int index = 0;
            if (_selectedItem != null && _items.Contains(_selectedItem))
            {
                index = _items.IndexOf(_selectedItem);
                for (int i = index; i < _items.Count - 1; i++)
                {
                    _items[i].Voltage = _items[i + 1].Voltage;
                    _items[i].Duration = _items[i + 1].Duration;
                }
            }
            else
            {
                // With no selection in the list, only the last item is removed.
                index = _items.Count;
            }

            _items.RemoveAt(_items.Count - 1);

            // The next selection is clamped to positions 1 to Count - 1, or 0 when one step
            // remains. Removing the first of 3 selects position 1, the second survivor; with no
            // selection and 4 steps, index 4 becomes 2, the new last step.
            if (_items.Count > 0)
            {
                if (index < 1)
                {
                    index = 1;
                }
                if (index > _items.Count - 1)
                {
                    index = _items.Count - 1;
                }

                SelectedItem = _items[index];
            }
            
            this.UpdateAddDeleteStatus();
        }

        public void Clean()
        {
            if (_items.Count > 0)
            {
                _items.Clear();
            }
            
            this.UpdateAddDeleteStatus();
        }

        /// <summary>
        /// Runs on Start's worker task. A return on cancellation leaves IsStopped and the status
        /// message to Stop; only a run that ends on its own sets them here.
        /// </summary>
        private void SequenceTask(CancellationToken ct)
        {
            try
            {
                int count = 0;
                CountDownCycle = CycleNumber;

                // Max over bools is true when any step is under 50 ms; Max needs a non-empty list,
                // which Start ensures.
                bool hasShortStep = Items.Max(i => i.Duration < 50);
                //确保软件延时50ms内不抖动 
                Stopwatch jitterStopwatch = Stopwatch.StartNew();
                Task write = Task.CompletedTask;
                // count grows only in cycle mode, so otherwise the list repeats until cancelled,
                // and a CycleNumber of 0 skips the loop in both modes. In cycle mode with
                // CycleNumber 3, three passes run while CountDownCycle goes 3, 2, 1, 0.
                while (count < CycleNumber)
                {
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    if (SelectedItem != null)
                        SelectedItem.IsSelected = false;
                    foreach (var item in Items)
                    {
                        if (ct.IsCancellationRequested)
                        {
                            return;
                        }
                        // Dispatcher.Invoke blocks until the UI thread has marked this step.
                        Application.Current.Dispatcher.Invoke(() => item.IsSelected = true);
                        // The device write is not awaited, so its I/O time does not lengthen the
                        // step's hold time. The previous step's write is awaited first, so writes
                        // reach the device in step order and a failed write ends the run.
                        write.GetAwaiter().GetResult();
                        write = Task.Run(() =>
                        {
                            // A write still pending when Stop is pressed is dropped.
                            if (ct.IsCancellationRequested)
                            {
                                return;
                            }
                            _dataService.SetVoltage1(item.Voltage);
                            SelectedItem = item;

                            if (hasShortStep)
                            {
                                jitterStopwatch.Stop();
                                if (jitterStopwatch.ElapsedMilliseconds > 50)
                                {
                                    jitterStopwatch.Reset();
                                }
                                jitterStopwatch.Start();
                            }
                        });

                        // Monitor.Wait releases the lock during the hold and returns after
                        // Duration or as soon as Stop pulses.
                        lock (_lockObject)
                        {
                            // A Stop that came before this thread took the lock pulsed no waiter,
                            // so its cancellation is checked before waiting.
                            if (ct.IsCancellationRequested)
                            {
                                item.IsSelected = false;
                                return;
                            }
                            // Monitor.Wait takes no timeout above int.MaxValue milliseconds, so a
                            // longer Duration is held in two waits: 3,000,000,000 ms becomes
                            // 2,147,483,647 then 852,516,353.
                            if (item.Duration <= int.MaxValue)
                            {
                                Monitor.Wait(_lockObject, TimeSpan.FromMilliseconds(item.Duration));
                            }
                            else
                            {
                                uint remaining = item.Duration - int.MaxValue;
                                Monitor.Wait(_lockObject, TimeSpan.FromMilliseconds(int.MaxValue));
                                if (ct.IsCancellationRequested)
                                {
                                    return;
                                }
                                Monitor.Wait(_lockObject, TimeSpan.FromMilliseconds(remaining));
                            }
                            if (ct.IsCancellationRequested)
                            {
                                item.IsSelected = false;
                                return;
                            }
                        }
                        item.IsSelected = false;
                    }
                    if (IsCycleMode)
                    {
                        ++count;
                        //告诉UI当前剩余周期
                        CountDownCycle--;
                    }
                }
                // Waits for the last step's write, so a failed write ends in an exception instead
                // of a normal stop.
                write.GetAwaiter().GetResult();

                // With IsStopped set here, the Stop that Start calls afterwards returns at once.
                IsStopped = true;
                _eventAggregator.GetEvent<StatusBarUpdateEvent>().Publish(localizationService.GetLocalizationString(PluginLocalizationKey.SequenceStopped));
            }
            catch (Exception e)
            {
                // Only the message is kept; the new exception faults the worker task, so awaiting
                // Start rethrows it.
                throw new Exception("software sequence run failed : " + e.Message);
            }
        }

        /// <summary>
        /// Runs only when stopped and the list has steps; IsStopped is cleared first so another
        /// Start returns at once.
        /// </summary>
        public async Task Start()
        {
            if(false == IsStopped || Items.Count == 0)
            {
                return;
            }

            IsStopped = false;
            // Output is switched on only when the device reports it disabled; modulation mode is
            // set on every run.
            if(_dataService.GetOutputEnable() == (int)OutputEnable.Disabled)
            {
                _dataService.SetOutputEnable(OutputEnable.Enabled);
            }
            _dataService.SetOutputMode(LCCOutputMode.Modulation);

            // Each run keeps its own token and source, so a run stopped while a new one starts
            // still sees its cancellation, and disposes only its own source.
            var tokenSource = new CancellationTokenSource();
            var ct = tokenSource.Token;
            _tokenSource = tokenSource;

            _softSequenceTask = new Task(() => { SequenceTask(ct); }, ct);
            _softSequenceTask.Start();

            await _softSequenceTask;

            // After a Stop the token is cancelled and this is skipped; after a normal finish
            // IsStopped is already true, so Stop returns without acting.
            if (false == ct.IsCancellationRequested)
            {
                Stop();
            }
            tokenSource.Dispose();
        }

        /// <summary>
        /// Does nothing when already stopped; otherwise it always ends by setting IsStopped,
        /// posting the stopped message and calling Reset, even if cancelling threw and was only
        /// logged.
        /// </summary>
        public void Stop()
        {
            if (IsStopped)
            {
                return;
            }

            try
            {
                // Cancel comes before Pulse so the woken sequence thread finds the token set;
                // pulsed first, it could move on to the next step. Monitor.Pulse has to be called
                // while holding the lock.
                _tokenSource.Cancel();
                lock (_lockObject)
                {
                    Monitor.Pulse(_lockObject);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e.Message);
            }

            IsStopped = true;
            _eventAggregator.GetEvent<StatusBarUpdateEvent>().Publish(localizationService.GetLocalizationString(PluginLocalizationKey.SequenceStopped));
            Reset();
        }

        /// <summary>
        /// 对于sequence的设定，ntf加载/导入后的设定
        /// </summary>
        public void AddSequence(List<SeqItem> list)
        {
            // Replaces every step with the given list; this method neither checks MaxSize nor
            // reassigns Index.
            Items.Clear();
            Items.AddRange(list);
            UpdateAddDeleteStatus();
        }

        /// <summary>
        /// 设置sequence start voltage, end voltage, step, interval
        /// </summary>
        public void SetSequence(float start, float end, float step, uint duration)
        {
            // Builds steps numbered from 1 that each last duration ms and replaces the list with
            // them. The end is included only when reached exactly: 0 to 1 by 0.25 gives 0, 0.25,
            // 0.5, 0.75, 1, while by 0.3 it stops at 0.9.
            List<SeqItem> result = new List<SeqItem>();
            ushort idx = 1;
            // Direction comes from start versus end, and step is used as a magnitude in both
            // branches. A zero step would never reach the end.
            decimal stepSize = Math.Abs((decimal)step);
            if (stepSize == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(step));
            }
            // Counting in decimal keeps repeated addition exact, as a float converted to decimal
            // is rounded to about seven significant digits, so 0 to 1 by 0.1 still ends on 1.
            // Going down, 5 to 3 by 1 or -1 gives 5, 4, 3.
            if (start > end)
            {
                for (decimal i = (decimal)start; i >= (decimal)end; i -= stepSize)
                {
                    result.Add(new SeqItem { Index = idx++, Voltage = (float)i, Duration = duration });
                }
            }
            else
            {
                for (decimal i = (decimal)start; i <= (decimal)end; i += stepSize)
                {
                    result.Add(new SeqItem { Index = idx++, Voltage = (float)i, Duration = duration });
                }
            }
           

            Items.Clear();
            Items.AddRange(result);

            Intervals = duration;
            UpdateAddDeleteStatus();
        }

        /// <summary>
        /// Only re-raises the step-count flags; Stop calls it after each stop.
        /// </summary>
        public void Reset()
        {
            UpdateAddDeleteStatus();
        }

        public bool IsNotMaxSteps
        {
            get
            {
                return Items.Count < MaxSize; 
            }
        }

        public bool IsNotMinSteps
        {
            get
            {
                return Items.Count > 0; 
            }
        }

        /// <summary>
        /// Both flags are computed from Items and have no setters, so each list change must raise
        /// them here.
        /// </summary>
        public void UpdateAddDeleteStatus()
        {
            ZoomChange = true;
            OnPropertyChanged("IsNotMaxSteps");
            OnPropertyChanged("IsNotMinSteps");
        }
    }
}

/*
 * Drives the LCC plugin's main view. It opens and closes the device through a shared
 * LCCDataService, keeps an LCCModel and an LCCSequence for that connection, and draws a preview
 * waveform into a SciChart data series. Connect opens the device, initialises both objects,
 * registers them in the Unity container and starts a PoolingService. That service's callback
 * refreshes device status and, in Normal mode, redraws the waveform on the UI thread. In Sequence
 * mode GetSeqData draws the sequence items, and it runs when a sequence is started. Disconnect is
 * guarded by _isDisconnecting, so calls from the poll, a failed Connect or the host close the
 * device once; only Connect clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Thorlabs.Device.Plugin.Localization;
using Thorlabs.Device.Plugin.Model;
using Thorlabs.Device.Plugin.View;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.Device.Shared.PoolingService;
using CommonServiceLocator;
using Unity;

namespace Thorlabs.Device.Plugin.ViewModel
{
    public class MainContentViewModel : BindableBase
    {
        /// <summary>
        /// Resolved when the view model is constructed, so the service locator must already be
        /// configured by then.
        /// </summary>
        private IEventAggregator _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

        private static readonly PluginLocalizationService localizationService = PluginLocalizationService.GetInstance();

        private LCCDataService _dataService;

        private string serialNumber;
        
        /// <summary>
        /// Both objects are built around the same data service, so they talk to whichever device
        /// TryOpenDevice opened. Connect initialises them and registers these exact instances.
        /// </summary>
        private readonly LCCModel _lccDevice;
        private readonly LCCSequence _lccSequence;

        /// <summary>
        /// X-axis step added after every second appended point; both the sequence preview and the
        /// normal preview use it.
        /// </summary>
        private const double DEFAULT_RATE = 0.25;

        private PoolingService poolingService;
        private Timer updateChartTimer;
        /// <summary>
        /// Running x position while a waveform is built; GetSeqData and GetNormalData reset it to 0
        /// before appending.
        /// </summary>
        private double _time;

        private LCCSoftwareMode _modeSelectedIndex;
        /// <summary>
        /// Request to rescale the chart on the next poll. Mode changes, Connect and the waveform
        /// builders set it; the poll clears it after ZoomToFit.
        /// </summary>
        private bool zoomChange;

        private readonly IViewportManager _viewportManager = new DefaultViewportManager();

        private IDataSeries<double, double> _dataSeries;

        /// <summary>
        /// Set by Disconnect and cleared only in Connect. While it is set, the poll callback does
        /// nothing and further Disconnect calls return at once.
        /// </summary>
        private bool _isDisconnecting;
        private object _timerLock = new object();

        /// <summary>
        /// Max amount points in the chart
        /// </summary>
        private int MaxPointCount = 80000;

        private int refreshTimeInterval = 1000;

        // Controllers
        public LCCPluginController Controller { get; set; }

        // Devices
        public LCCModel LCCDevice 
        { 
            get { return _lccDevice;} 
        }

        public LCCSequence LCCSequence 
        { 
            get { return _lccSequence; } 
        }

        public LCCSoftwareMode ModeSelectedIndex
        {
            get => _modeSelectedIndex;
            set
            {
                // Assigning the current mode again does nothing, so there is no stop, clear or
                // zoom.
                if (_modeSelectedIndex != value)
                {
                    // This is read before SetProperty, so it checks the old mode: leaving Sequence
                    // mode stops the sequence.
                    if (IsSequenceMode)
                    {
                        _lccSequence.Stop();
                    }

                    if (value == LCCSoftwareMode.Sequence)
                    {
                        // Entering Sequence mode empties the chart until GetSeqData draws the
                        // sequence.
                        _dataSeries.Clear();
                    }

                    zoomChange = true;
                    SetProperty(ref _modeSelectedIndex, value);
                    // IsNormalMode and IsSequenceMode are derived from the mode, so their change
                    // notifications are raised by hand.
                    OnPropertyChanged(nameof(IsNormalMode));
                    OnPropertyChanged(nameof(IsSequenceMode));
                }
            }
        }

        //Line Chart
        public IViewportManager ViewportManager => _viewportManager;

        public bool IsNormalMode
        {
            get => ModeSelectedIndex == LCCSoftwareMode.Normal;
            set
            {
                ModeSelectedIndex = LCCSoftwareMode.Normal;
            }
        }
        public bool IsSequenceMode
        {
            get => ModeSelectedIndex == LCCSoftwareMode.Sequence;
            set
            {
                ModeSelectedIndex = LCCSoftwareMode.Sequence;
            }
        }

        public IDataSeries<double, double> DataSeries
        {
            get => _dataSeries;
            set
            {
                // Raising DataSeries makes the chart rebind. The mode setter and the builders act
                // on whatever series is held here.
                _dataSeries = value;
                OnPropertyChanged(nameof(DataSeries));
            }
        }

        public DelegateCommand ChooseNormalCommand { get; private set; }
        public DelegateCommand ChooseSeqCommand { get; private set; }
        public DelegateCommand AddItemCommand { get; private set; }
        public DelegateCommand RemoveItemCommand { get; private set; }
        public DelegateCommand ClearItemCommand { get; private set; }
        public DelegateCommand StartSeqCommand { get; private set; }
        public DelegateCommand StopSeqCommand { get; private set; }
        public DelegateCommand SettingsCommand { get; private set; }

        public DelegateCommand PreviewCommand { get; private set; }

        public DelegateCommand StartSweepCommand { get; private set; }
        public DelegateCommand StopSweepCommand { get; private set; }

        public DelegateCommand StartCommand { get; private set; }
        public DelegateCommand StopCommand { get; private set; }

        private bool isFirstRun = true;

        /// <summary>
        /// Builds the model and sequence around the shared data service and creates the
        /// sequence-editing and settings commands. No device is opened until Connect.
        /// </summary>
        public MainContentViewModel()
        {
            _dataService = ServiceLocator.Current.GetInstance<LCCDataService>();

            _lccDevice = new LCCModel(_dataService);
            _lccSequence = new LCCSequence(_dataService);

            AddItemCommand = new DelegateCommand(AddItemCommandExecute);
            RemoveItemCommand = new DelegateCommand(RemoveItemCommandExecute);
            ClearItemCommand = new DelegateCommand(ClearItemCommandExecute);
            StartSeqCommand = new DelegateCommand(StartSeqCommandExecute);
            StopSeqCommand = new DelegateCommand(StopSeqCommandExecute);
            SettingsCommand = new DelegateCommand(SettingsCommandExecute);

            updateChartTimer = new Timer();

            //Line Chart
            _dataSeries = new XyDataSeries<double, double>() { FifoCapacity = MaxPointCount };

            // Makes the first poll after construction fit the chart to its data.
            zoomChange = true;
        }
        /// <summary>
        /// Poll callback from PoolingService. Device status is read on the calling thread, and the
        /// chart work is marshalled to the UI thread with Dispatcher.Invoke. Invoke blocks until
        /// that work finishes, so the poll returns only after the chart is updated.
        /// </summary>
        private void OnPoolingExecute(object sender, PoolingExecuteEventArgs e)
        {
            // Once Disconnect has begun, a poll stops the chart timer and returns without touching
            // the device.
            if (_isDisconnecting) 
            {
                updateChartTimer.Stop();
                return;
            }
            
            try
            {
                
                // Reads the latest device state into the model. A failure here goes to the catch
                // block and is handled as a lost device.
                _lccDevice.UpdateStatus();

                // Viewport redraws are held until the using block ends, so the cleared and
                // refilled series appears as one update.
                using (ViewportManager.SuspendUpdates())
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Debug.WriteLine("Timer start");
                        if (ModeSelectedIndex == LCCSoftwareMode.Normal)
                        {

                            // In Normal mode the waveform is rebuilt on every poll from the
                            // model's current voltages and frequency. In Sequence mode the series
                            // is left as GetSeqData drew it.
                            GetNormalData();
                        }

                        //Bug.The first run need to delay.
                        //Because need to wait for the front to complete the page load.

                        if (isFirstRun == false)
                        {
                            // From the second poll onward, InitChartEvent is published on every
                            // poll.
                            _eventAggregator.GetEvent<InitChartEvent>().Publish(true);
                            
                        }
                        isFirstRun = false;

                        // A rescale can be requested by the model or by this view model. Both
                        // flags are cleared after ZoomToFit, so each request fits the chart once.
                        if (_lccDevice.ZoomChange || zoomChange)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DataSeries.InvalidateParentSurface(RangeMode.ZoomToFit);
                            });
                            _lccDevice.ZoomChange = false;
                            zoomChange = false;
                        }

                        Debug.WriteLine("Timer end");
                    });
                }

            }
            catch (Exception ex)
            {
                // Errors raised while a disconnect is already under way are ignored, so the
                // disconnect event is not published a second time.
                if (_isDisconnecting)
                {
                    return;
                }
                // Any other failure counts as a lost device: the device is closed and subscribers
                // receive its serial number.
                Disconnect();
                _eventAggregator.GetEvent<DeviceDisconnectedEvent>().Publish(this.serialNumber);

                LogHelper.Error(ex.Message);
            }
        }
        /// <summary>
        /// Returns the TryOpenDevice result; a negative value means the device was not opened and
        /// nothing else is set up. If opening succeeds but setup throws, the method returns -1 and
        /// runs Disconnect on a background task.
        /// </summary>
        public int Connect(string id)
        {
            
            int ret = _dataService.TryOpenDevice(id);
            
            if (ret >= 0)
            {
                try
                {

                    // Both objects are initialised before polling starts, because every poll calls
                    // UpdateStatus on the model.
                    _lccDevice.Init();
                    _lccSequence.Init();
                    
                    
                    // start polling service, which read status from device once a time and update status
                    poolingService = new PoolingService();
                    poolingService.PoolingExecuteEvent += OnPoolingExecute;
                    poolingService.StartPooling();

                    // Kept for the disconnect event and the controller's DeviceDropped call.
                    serialNumber = id;
                    _isDisconnecting = false;
                    
                    ModeSelectedIndex = LCCSoftwareMode.Normal;
                    // The setter sets zoomChange only on a real change, so it is set here too.
                    // This forces a zoom even when the mode was already Normal.
                    zoomChange = true;

                    IUnityContainer pluginContainer = ServiceLocator.Current.GetInstance<IUnityContainer>();

                    

                    // Registers these instances so that RibbonContentViewModel, which resolves
                    // LCCModel and LCCSequence through the service locator, works on the same
                    // objects.
                    pluginContainer.RegisterInstance(_lccDevice);
                    pluginContainer.RegisterInstance(_lccSequence);


                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.Message);
                    ret = -1;
                    // Initialisation may have failed before the flag was cleared above; clearing
                    // it here lets this Disconnect close the device.
                    _isDisconnecting = false;
                    // Disconnect runs on a background task rather than inline. Its CloseSetting
                    // step reaches the dialog through the dispatcher.
                    Task.Run(() => {
                        this.Disconnect();
                    });
                }
            }

            return ret;
        }

        
        /// <summary>
        /// Stops polling first, then closes the device through the data service.
        /// </summary>
        private void CloseDevice()
        {
            {
                //CloseDevice
                if (poolingService != null)
                {
                    // Unsubscribes before stopping so no callback starts on a disposed service. A
                    // delegate for the same method and target removes the original. Nulling the
                    // field makes a second call skip this block.
                    poolingService.PoolingExecuteEvent -= OnPoolingExecute;
                    poolingService.StopPooling();
                    poolingService.Dispose();
                    poolingService = null;
                }

                // Runs even when polling was never started, as after a failed Connect.
                _dataService.TryCloseDevice();
            }
        }

        /// <summary>
        /// Order matters. The sequence is stopped while the device is still open. Then polling and
        /// the device are closed, an open settings dialog is closed, and the host is told.
        /// </summary>
        public void Disconnect()
        {
            //in app mode, in case of calling this mothod repeatedly.
            if (_isDisconnecting)
            {
                return;
            }
            


            // Set before any teardown, so a poll that arrives in the meantime returns early. A
            // nested call from the poll's catch block then returns at the guard above.
            _isDisconnecting = true;

            if (!_lccSequence.IsStopped)
            {
                _lccSequence.Stop();
            }


            CloseDevice();
            CloseSetting();
            BroadcastDeviceDisconnectedMessage();
        }

        /// <summary>
        /// Only when the plugin is not standalone does it tell the controller which serial number
        /// dropped and show a message box. In standalone mode nothing happens here.
        /// </summary>
        private void BroadcastDeviceDisconnectedMessage()
        {
            //if app mode, call plugin controller to broadcast a event.
            if (!LCCPlugin.IsStandAlone)
            {

                Controller?.DeviceDropped(serialNumber);
                //Plugin NETAPI monitor doesn not support ribbon functions.
                MessageBox.Show("Device Disconnected");
            }
        }

        /// <summary>
        /// Returns false when no data service was resolved; otherwise it returns the data service's
        /// own connection state.
        /// </summary>
        public bool IsConnected()
        {
            if (_dataService != null)
            {
                return _dataService.IsConnected;

            }
            return false;
        }


        /// <summary>
        /// Editing the sequence list is handed entirely to LCCSequence.
        /// </summary>
        private void AddItemCommandExecute()
        {
            _lccSequence.Add();
        }

        private void RemoveItemCommandExecute()
        {
            _lccSequence.Remove();
        }
        private void ClearItemCommandExecute()
        {
            _lccSequence.Clean();
        }

        async Task StartSeqAsync()
        {
            await _lccSequence.Start();
        }
        /// <summary>
        /// Because this method is async void, failures from GetSeqData or the sequence run are
        /// logged here instead of being rethrown.
        /// </summary>
        private async void StartSeqCommandExecute()
        {
            try
            {

                this._eventAggregator.GetEvent<StatusBarUpdateEvent>().Publish(localizationService.GetLocalizationString(PluginLocalizationKey.SequenceIsRunning));

                // The preview is drawn from the current items before the run starts, and
                // zoomChange makes the next poll fit the chart to it.
                GetSeqData();
                zoomChange = true;


                await StartSeqAsync();
                
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
            }

        }

        const int defFreq = 150;

        /// <summary>
        /// Last values accepted in the settings dialog, used to prefill it; the first time, the
        /// dialog shows these defaults.
        /// </summary>
        private float _startV = 0;
        private float _endV = 25;
        private float _stepV = 5;
        private float _duration = 200;

        /// <summary>
        /// ShowDialog blocks until the dialog closes. Only an OK result sends the values to the
        /// sequence and remembers them. Duration is truncated to a whole number, so 200.7 becomes
        /// 200.
        /// </summary>
        private void SettingsCommandExecute()
        {
            setting = new SequenceSetting()
            {
                StartV = _startV,
                EndV = _endV,
                StepV = _stepV,
                Duration = _duration,

                Owner = Application.Current.MainWindow as ContentControl
            };

            setting.ShowDialog();
            if (setting.DialogResult == true)
            {

                _lccSequence.SetSequence(setting.StartV, setting.EndV, setting.StepV, (uint)setting.Duration);
                _startV = setting.StartV;
                _endV = setting.EndV;
                _stepV = setting.StepV;
                _duration = (uint)setting.Duration;
            }
        }

        /// <summary>
        /// Kept so that CloseSetting can close a dialog that is still open when the device
        /// disconnects.
        /// </summary>
        private SequenceSetting setting;
        private void CloseSetting()
        {
            // The dialog is closed through the dispatcher because Disconnect can run on a poll
            // thread or a background thread. Closing it ends the blocked ShowDialog call.
            if (setting != null)
            {
                //Kill ShowDialog Window.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    setting.Close();
                });
            }
        }

        /// <summary>
        /// Stops the sequence; the preview already on the chart stays as it is.
        /// </summary>
        private void StopSeqCommandExecute()
        {
           

            _lccSequence.Stop();
            
        }

        #region GetData

        /// <summary>
        /// Sizes the FIFO to the number of points GetSeqData will append, eight per unit of
        /// Duration, so the earliest points are not pushed out. For example, durations 10 and 5
        /// give 80 + 40 = 120. An empty list leaves the capacity unchanged.
        /// </summary>
        private void UpdateFifoCapacityForSequence(ObservableCollection<SeqItem> waveItems)
        {
            if (waveItems.Count > 0)
            { 
                int totalCount = 0;
                for (int itemIndex = 0; itemIndex < waveItems.Count; itemIndex++)
                {
                    totalCount += ((int)waveItems[itemIndex].Duration) * 8;
                }
                _dataSeries.FifoCapacity = totalCount;
            }
        }

        /// <summary>
        /// Draws the whole sequence as a square wave. Each item adds Duration × 8 points, and the
        /// points come in pairs that share an x value, so the edges are vertical.
        /// </summary>
        public void GetSeqData()
        {
            //If LCCsequence is empty, always clean the data.
            if (_lccSequence.Items.Count == 0)
            {
                _dataSeries.Clear();
                return;
            }

            _time = 0;
            _dataSeries.Clear();

            UpdateFifoCapacityForSequence(_lccSequence.Items);

            // Items are drawn back to back, with _time continuing from one item into the next.
            for ( var itemIndex = 0; itemIndex<_lccSequence.Items.Count; itemIndex++)
            {
                // Totals = Duration*2(ms)/0.25(ms/point)
                float instanceNum = _lccSequence.Items[itemIndex].Duration * 8;
                double tempV = _lccSequence.Items[itemIndex].Voltage;

                for (int i = 0; i < instanceNum; i++)
                {
                    // For Voltage 2 and Duration 1 (8 points) the points are (0,2) (0.25,2)
                    // (0.25,-2) (0.5,-2) (0.5,2) (0.75,2) (0.75,-2) (1,-2). An item therefore
                    // spans Duration on the x axis.
                    if (i % 2 == 1)
                    {
                        _time += DEFAULT_RATE;
                    }

                    double voltage;
                    // Points 2 and 3 of each group of four take the negated voltage and form the
                    // low half of each cycle.
                    if ((i % 4 == 2) || (i % 4 == 3))
                    {
                        voltage = (-tempV);
                    }
                    else
                    {
                        voltage = (tempV);
                    }
                    _dataSeries.Append(_time, voltage);
                }
            }

            zoomChange = true;
        }

        /// <summary>
        /// Rebuilds the Normal-mode preview from scratch and restores the FIFO capacity that a
        /// sequence preview may have changed. With modulation it draws four blocks that alternate
        /// V1 and V2; otherwise it draws one voltage.
        /// </summary>
        public void GetNormalData()
        {
            _time = 0;
            _dataSeries.Clear();
            _dataSeries.FifoCapacity = MaxPointCount;
            if (_lccDevice.IsModulation)
            {
                //The method can only be used in modulation mode

                int repeatTimes = ((int)(500 / _lccDevice.Freq)) * 8;
                float temp1V = (float)_lccDevice.V1;
                float temp2V = (float)_lccDevice.V2;

                for (int j = 0; j < 4; j++)
                {
                    for (int i = 0; i < repeatTimes; i++)
                    {
                        //Delay
                        if (i % 2 == 1)
                        {
                            _time += DEFAULT_RATE;
                        }

                        double voltage;

                        //Basis =2ms*4 =8ms
                        //Need to mark the display V1 and V2.
                        if ((i % 4 == 2) || (i % 4 == 3))
                        {
                            // Blocks 0 and 2 use V1 and blocks 1 and 3 use V2, so the chart shows
                            // V1, V2, V1, V2 in turn.
                            if ((j % 2 == 0))
                            {
                                voltage = -temp1V;
                            }
                            else
                            {
                                voltage = -temp2V;
                            }
                        }
                        else
                        {
                            if ((j % 2 == 0))
                            {
                                voltage = temp1V;
                            }
                            else
                            {
                                voltage = temp2V;
                            }
                        }

                        _dataSeries.Append(_time, voltage);
                    }
                }
            }
            else
            {
                float tempV;
                // IsVol1 chooses which of the two voltages is drawn.
                if (_lccDevice.IsVol1)
                {
                    tempV = (float)_lccDevice.V1;
                }
                else
                {
                    tempV = (float)_lccDevice.V2;
                }

                // A fixed 80 points spanning 0 to 10 on the x axis, using the same four-point
                // pattern as the sequence preview.
                for (int i = 0; i < 80; i++)
                {
                    //Delay
                    if (i % 2 == 1)
                    {
                        _time += DEFAULT_RATE;
                    }

                    double voltage;
                    if ((i % 4 == 2) || (i % 4 == 3))
                    {
                        voltage = (-tempV);
                    }
                    else
                    {
                        voltage = (tempV);
                    }
                    _dataSeries.Append(_time, voltage);
                }
            }
        }


        #endregion

    }
}

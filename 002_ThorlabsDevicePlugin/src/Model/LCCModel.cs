/*
 * Holds the LCC25 settings as bindable properties for data binding and keeps them in step with the
 * device through LCCDataService. Property setters write to the device first and then update the
 * field and raise change notifications, so an exception from the service leaves the old value in
 * place. Init and UpdateStatus read from the device and set the fields directly, without the
 * setters, so reading never writes back. Derived flags such as IsFreqShow, IsVol1, IsVol2 and
 * IsModulation depend on the mode and the external-input state, so every change to those two also
 * raises notifications for the flags.
 */
using System;
using Prism.Mvvm;
using Thorlabs.Device.Plugin.Common;

namespace Thorlabs.Device.Plugin.Model
{
    public class LCCModel : BindableBase
    {
        /// <summary>
        /// Every read and write goes through this service, whose getters throw on failure, so the
        /// device must be open before Init, UpdateStatus or any setter runs.
        /// </summary>
        private LCCDataService _dataService;

        private double _v1 = 0;
        private double _v2 = 0;
        private double _freq = 0;
        /// <summary>
        /// Set to true whenever the frequency or the mode changes, from a setter or from
        /// UpdateStatus; nothing in this class sets it back to false.
        /// </summary>
        public bool ZoomChange = false;

        private bool _isEnableOutput = false;
        private bool _isExternalInput = false;
        /// <summary>
        /// Init does not read the mode, so this default holds until UpdateStatus reads the device's
        /// mode.
        /// </summary>
        private LCCOutputMode _lccMode = LCCOutputMode.Modulation;

        public LCCModel(LCCDataService dataService)
        {
            _dataService = dataService;
        }

        /// <summary>
        /// Reads five settings in a fixed order and raises a notification for each one; a throwing
        /// read stops the remaining reads.
        /// </summary>
        internal void Init()
        {
            _v1 = _dataService.GetVoltage1();
            OnPropertyChanged(nameof(V1));

            _v2 = _dataService.GetVoltage2();
            OnPropertyChanged(nameof(V2));

            _freq = _dataService.GetFrequency();
            OnPropertyChanged(nameof(Freq));

            _isExternalInput = _dataService.GetExternalEnable() != 0;
            OnPropertyChanged(nameof(IsExternalInput));

            _isEnableOutput = _dataService.GetOutputEnable() != 0;
            OnPropertyChanged(nameof(IsEnableOutput));
        }


        public double V1
        {
            get
            {
                return _v1;
            }
            set
            {
                // Rounds to 3 decimals and ignores changes of 0.0001 or less; for example, 1.23449
                // rounds to 1.234, and if _v1 is already 1.234 nothing is sent to the device.
                double rounded = Math.Round(value, 3);
                
                if (Math.Abs(_v1 - rounded) > 0.0001)
                {
                    _dataService.SetVoltage1(rounded);
                    SetProperty(ref _v1, rounded);
                }
            }
        }

        public double V2
        {
            get
            {
                return _v2;
            }
            set
            {
                double rounded = Math.Round(value, 3);
                
                if (Math.Abs(_v2 - rounded) > 0.0001)
                {
                    _dataService.SetVoltage2(rounded);
                    SetProperty(ref _v2, rounded);
                }
            }
        }

        public double Freq
        {
            get
            {
                return _freq;
            }
            set
            {
                // Uses exact equality with no rounding, unlike V1 and V2.
                if(_freq != value)
                {
                    _dataService.SetFrequency(value);
                    SetProperty(ref _freq, value);
                    ZoomChange = true;
                }
            }
        }

        public bool IsEnableOutput
        {
            get
            {
                return _isEnableOutput;
            }
            set
            {
                if (_isEnableOutput != value)
                {
                    _dataService.SetOutputEnable(value ? OutputEnable.Enabled : OutputEnable.Disabled);
                    SetProperty(ref _isEnableOutput, value);
                    // Enabling the output also sends the current mode again, after the enable
                    // command; disabling sends only the disable command.
                    if (_isEnableOutput)
                    {
                        _dataService.SetOutputMode(_lccMode);
                    }
                }
            }
        }

        public bool IsExternalInput
        {
            get
            {
                return _isExternalInput;
            }
            set
            {
                if (_isExternalInput != value)
                {
                    _dataService.SetExternalEnable(value ? ExternalEnable.External : ExternalEnable.Internal);
                    SetProperty(ref _isExternalInput, value);
                    // IsFreqShow depends on _isExternalInput, so its binding must be told as well.
                    OnPropertyChanged(nameof(IsFreqShow));
                }
            }
        }

        // 只有模调才需要频率输入
        public bool IsFreqShow
        {
            get
            {
                return _lccMode == LCCOutputMode.Modulation && !_isExternalInput;
            }
        }

        public LCCOutputMode LCCMode
        {
            get
            {
                return _lccMode;
            }
            set
            {
                if(_lccMode != value)
                {
                    _dataService.SetOutputMode(value);
                    SetProperty(ref _lccMode, value);
                    // Every flag derived from the mode is notified, along with IsFreqShow.
                    OnPropertyChanged(nameof(IsModulation));
                    OnPropertyChanged(nameof(IsFreqShow));
                    OnPropertyChanged(nameof(IsVol1));
                    OnPropertyChanged(nameof(IsVol2));
                    ZoomChange = true;
                }
            }
        }

        public bool IsVol1
        {
            get
            {
                return _lccMode == LCCOutputMode.OUT_V1;
            }
        }

        public bool IsVol2
        {
            get
            {
                return _lccMode == LCCOutputMode.OUT_V2;
            }
        }

        public bool IsModulation
        {
            get
            {
                return _lccMode == LCCOutputMode.Modulation;
            }
        }

        /// <summary>
        /// All six values are read before any field changes, so a read that throws leaves the model
        /// untouched. Each value is then compared with its field, and a notification is raised only
        /// for values that changed; V1 and V2 are rounded to 3 decimals first, while the frequency
        /// is compared without rounding.
        /// </summary>
        internal void UpdateStatus()
        {
            var v1 = _dataService.GetVoltage1();
            var v2 = _dataService.GetVoltage2();
            var freq = _dataService.GetFrequency();
            var externalInput = _dataService.GetExternalEnable() != 0;
            var enableOutput = _dataService.GetOutputEnable() != 0;
            var mode = _dataService.GetOutputMode();

            double newV1 = Math.Round(v1, 3);
            if (Math.Abs(_v1 - newV1) > 0.0001)
            {
                _v1 = newV1;
                OnPropertyChanged(nameof(V1));
            }

            double newV2 = Math.Round(v2, 3);
            if (Math.Abs(_v2 - newV2) > 0.0001)
            {
                _v2 = newV2;
                OnPropertyChanged(nameof(V2));
            }

            if(Math.Abs(_freq - freq) > 0.0001)
            {
                _freq = freq;
                OnPropertyChanged(nameof(Freq));
                ZoomChange = true;
            }

            LCCOutputMode newMode = _lccMode;
            // Mode values other than 0, 1 or 2 leave the current mode unchanged.
            switch(mode)
            {
                case 0:
                    newMode = LCCOutputMode.Modulation;
                    break;
                case 1:
                    newMode = LCCOutputMode.OUT_V1;
                    break;
                case 2:
                    newMode = LCCOutputMode.OUT_V2;
                    break;
            }

            if (externalInput != _isExternalInput)
            {
                _isExternalInput = externalInput;
                OnPropertyChanged(nameof(IsExternalInput));
                OnPropertyChanged(nameof(IsFreqShow));
            }

            if(enableOutput != _isEnableOutput)
            {
                _isEnableOutput = enableOutput;
                OnPropertyChanged(nameof(IsEnableOutput));
            }

            // A mode change also notifies IsFreqShow, which depends on both the mode and the
            // external input.
            if(newMode != _lccMode)
            {
                _lccMode = newMode;
                OnPropertyChanged(nameof(LCCMode));
                OnPropertyChanged(nameof(IsModulation));
                OnPropertyChanged(nameof(IsVol1));
                OnPropertyChanged(nameof(IsVol2));
                OnPropertyChanged(nameof(IsFreqShow));
            }
        }
    }
}

/*
 * Saves the LCC device settings and the sequence to an XML file and loads them back, behind two
 * ribbon commands. The root LCC element holds a UserDefined element with V1, V2, F, LCCMode,
 * IsEnableOutput and IsExitInput attributes. It also holds a Sequence element with SeqMode and
 * CycleNumber and one Step child per item. Loading writes straight into the shared LCCModel and
 * LCCSequence. Both commands remember the chosen file's folder through RepositoryManager and use
 * it as the next dialog's starting folder.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.RibbonView;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using Thorlabs.Device.Plugin.Localization;
using Thorlabs.Device.Plugin.Model;
using Prism.Events;
using Thorlabs.Device.Shared.Common;
using CommonServiceLocator;

namespace Thorlabs.Device.Plugin.ViewModel
{
    /// <summary>
    /// Ribbon commands that save and load settings as XML. The model and sequence come from the
    /// container; LCCPluginUI builds this after Connect has registered the main view's instances.
    /// </summary>
    public class RibbonContentViewModel : BindableBase
    {
        /// <summary>
        /// Used to publish status-bar messages after a save or a load.
        /// </summary>
        IEventAggregator _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

        private static readonly PluginLocalizationService localizationService = PluginLocalizationService.GetInstance();

        /// <summary>
        /// Large buttons when button text is shown, small buttons otherwise.
        /// </summary>
        public ButtonSize RibbonButtonSize
        {
            get
            {
                return AppearanceConfiguration.IsButtonTextDisplay ? Telerik.Windows.Controls.RibbonView.ButtonSize.Large : Telerik.Windows.Controls.RibbonView.ButtonSize.Small;
            }
        }
        public bool IsButtonTextDisplay => AppearanceConfiguration.IsButtonTextDisplay;
        public int ButtonSize => AppearanceConfiguration.RibbonButtonSize;
        public int IconSize => AppearanceConfiguration.RibbonIconSize;

        public ICommand SaveConfigCommand { set; get; }
        public ICommand LoadConfigCommand { set; get; }

        private LCCModel _lccDevice;
        private LCCSequence _lccSequence;

        // Devices
        public LCCModel LCCDevice
        {
            get { return _lccDevice; }
        }

        public LCCSequence LCCSequence
        {
            get { return _lccSequence; }
        }

        public RibbonContentViewModel()
        {
            _lccDevice = ServiceLocator.Current.GetInstance<LCCModel>();
            _lccSequence = ServiceLocator.Current.GetInstance<LCCSequence>();

            SaveConfigCommand = new DelegateCommand(SaveConfigCommandExecute, SaveConfigCommandCanExecute);
            LoadConfigCommand = new DelegateCommand(LoadConfigCommandExecute, LoadConfigCommandCanExecute);
        }
        /// <summary>
        /// Both commands are always enabled.
        /// </summary>
        private bool SaveConfigCommandCanExecute()
        {
            return true;
        }

        private bool LoadConfigCommandCanExecute()
        {
            return true;
        }


        /// <summary>
        /// Builds the whole document in memory and writes it only after the user picks a file;
        /// cancelling the dialog writes nothing.
        /// </summary>
        private void SaveConfigCommandExecute()
        {
            //Save current configuation.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Xml files (*.xml)|*.xml;";
            saveFileDialog.InitialDirectory = RepositoryManager.GetCurrentDirectory();
            bool? ret = saveFileDialog.ShowDialog();
            if (ret == true)
            {



                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                System.Xml.XmlElement xEle = xmlDoc.CreateElement("LCC");
                xmlDoc.AppendChild(xEle);

                System.Xml.XmlElement xDeviceEle = xmlDoc.CreateElement("UserDefined");

                System.Xml.XmlAttribute xAttr = xmlDoc.CreateAttribute("V1");
                // Voltages are written with three decimals. Numbers are written in the invariant
                // culture, which XmlConvert reads back on load.
                xAttr.Value = _lccDevice.V1.ToString("N3", CultureInfo.InvariantCulture);
                xDeviceEle.Attributes.Append(xAttr);

                xAttr = xmlDoc.CreateAttribute("V2");
                xAttr.Value = _lccDevice.V2.ToString("N3", CultureInfo.InvariantCulture);
                xDeviceEle.Attributes.Append(xAttr);

                xAttr = xmlDoc.CreateAttribute("F");
                // Frequency is written with the default numeric format in the invariant culture,
                // without the three-decimal rounding used for voltages.
                xAttr.Value = _lccDevice.Freq.ToString(CultureInfo.InvariantCulture);
                xDeviceEle.Attributes.Append(xAttr);

                xAttr = xmlDoc.CreateAttribute("LCCMode");
                // Enum and bool values are written by name, for example True or False, and loading
                // parses them back from that text.
                xAttr.Value = _lccDevice.LCCMode.ToString();
                xDeviceEle.Attributes.Append(xAttr);
                xAttr = xmlDoc.CreateAttribute("IsEnableOutput");
                xAttr.Value = _lccDevice.IsEnableOutput.ToString();
                xDeviceEle.Attributes.Append(xAttr);
                // The attribute keeps the name that saved files already carry.
                xAttr = xmlDoc.CreateAttribute("IsExitInput");
                xAttr.Value = _lccDevice.IsExternalInput.ToString();
                xDeviceEle.Attributes.Append(xAttr);


                xEle.AppendChild(xDeviceEle);

                //Sequence
                System.Xml.XmlElement xSequenceEle = xmlDoc.CreateElement("Sequence");
                xAttr = xmlDoc.CreateAttribute("SeqMode");
                xAttr.Value = _lccSequence.SeqMode.ToString();
                xSequenceEle.Attributes.Append(xAttr);
                xAttr = xmlDoc.CreateAttribute("CycleNumber");
                xAttr.Value = _lccSequence.CycleNumber.ToString();
                xSequenceEle.Attributes.Append(xAttr);
                // One Step per item, in list order. Index is written, but loading rebuilds the
                // list only from Voltage and Duration, in file order.
                foreach (SeqItem item in _lccSequence.Items)
                {
                    System.Xml.XmlElement xStepEle = xmlDoc.CreateElement("Step");

                    System.Xml.XmlAttribute xStepAttr = xmlDoc.CreateAttribute("Index");
                    xStepAttr.Value = item.Index.ToString();
                    xStepEle.Attributes.Append(xStepAttr);

                    xStepAttr = xmlDoc.CreateAttribute("Voltage");
                    xStepAttr.Value = item.Voltage.ToString("N3", CultureInfo.InvariantCulture);
                    xStepEle.Attributes.Append(xStepAttr);

                    xStepAttr = xmlDoc.CreateAttribute("Duration");
                    xStepAttr.Value = item.Duration.ToString();
                    xStepEle.Attributes.Append(xStepAttr);

                    xSequenceEle.AppendChild(xStepEle);
                }
                xEle.AppendChild(xSequenceEle);

                xmlDoc.Save(saveFileDialog.FileName);

                //Publish status bar information.
                string statusInfo = $"{localizationService.GetLocalizationString(PluginLocalizationKey.Save)} ' {saveFileDialog.FileName} ' {localizationService.GetLocalizationString(PluginLocalizationKey.SaveSuccessful)}!";
                this._eventAggregator.GetEvent<StatusBarUpdateEvent>().Publish(statusInfo);


                // The folder is everything before the last backslash, so D:\cfg\lcc.xml gives
                // D:\cfg.
                RepositoryManager.SetCurrentDirectory(saveFileDialog.FileName.Substring(0, saveFileDialog.FileName.LastIndexOf('\\')));
            }

        }

        /// <summary>
        /// Reads the format written by SaveConfigCommandExecute. Values are applied one at a time,
        /// so a failure part way leaves the earlier values applied. Failures include a missing node
        /// or attribute and a number that cannot be parsed. The catch logs the error and shows an
        /// alert that names the file.
        /// </summary>
        private void LoadConfigCommandExecute()
        {
            //Load LCC configuation.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Xml files (*.xml)|*.xml;";
            openFileDialog.InitialDirectory = RepositoryManager.GetCurrentDirectory();
            bool? ret = openFileDialog.ShowDialog();
            if (ret == true)
            {
                try
                {
                    //To avoid user changing the UI setting and then loading the xml file,
                    //need to stop the output and the sequence.
                    _lccDevice.IsEnableOutput = false;
                    if (!_lccSequence.IsStopped)
                    {
                        _lccSequence.Stop();
                    }


                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(openFileDialog.FileName);
                    // If the path is absent, SelectSingleNode returns null and the attribute reads
                    // below throw, which leads to the failure alert.
                    System.Xml.XmlNode xnode = xmlDoc.SelectSingleNode("LCC/UserDefined");
                    //Load UI settings.

                    _lccDevice.V1 = System.Xml.XmlConvert.ToSingle((xnode.Attributes["V1"].Value));
                    _lccDevice.V2 = System.Xml.XmlConvert.ToSingle((xnode.Attributes["V2"].Value));
                    _lccDevice.Freq = System.Xml.XmlConvert.ToDouble((xnode.Attributes["F"].Value));
                    // LCCMode is parsed by enum name, case-sensitively, matching the text written
                    // on save.
                    _lccDevice.LCCMode = (Common.LCCOutputMode)Enum.Parse(typeof(Common.LCCOutputMode), (xnode.Attributes["LCCMode"].Value));
                    // XmlConvert.ToBoolean accepts only true, false, 1 and 0, so the True or False
                    // text written by bool.ToString is lower-cased first. Output can be switched
                    // back on here if the file says so.
                    _lccDevice.IsEnableOutput = System.Xml.XmlConvert.ToBoolean(xnode.Attributes["IsEnableOutput"].Value.ToLower());
                    _lccDevice.IsExternalInput = System.Xml.XmlConvert.ToBoolean(xnode.Attributes["IsExitInput"].Value.ToLower());

                    //Load Sequence configuration.
                    System.Xml.XmlNode xSeqNode = xmlDoc.SelectSingleNode("LCC/Sequence");
                    // XmlConvert rejects values outside the target type; for example, a SeqMode
                    // above 65535 makes the load fail.
                    _lccSequence.SeqMode = System.Xml.XmlConvert.ToUInt16(xSeqNode.Attributes["SeqMode"].Value);
                    _lccSequence.CycleNumber = System.Xml.XmlConvert.ToUInt32(xSeqNode.Attributes["CycleNumber"].Value);
                    // The existing items are removed before the file's steps are appended in file
                    // order.
                    _lccSequence.Clean();
                    // Every child node of Sequence is read as a step with Voltage and Duration
                    // attributes.
                    foreach (System.Xml.XmlNode xstep in xSeqNode.ChildNodes)
                    {
                        _lccSequence.Add(System.Xml.XmlConvert.ToSingle((xstep.Attributes["Voltage"].Value)), System.Xml.XmlConvert.ToUInt16((xstep.Attributes["Duration"].Value)));
                    }
                    _lccSequence.UpdateAddDeleteStatus();

                    //Publish message to update status bar information.
                    string statusInfo = $"{localizationService.GetLocalizationString(PluginLocalizationKey.Load)} ' {openFileDialog.FileName} ' {localizationService.GetLocalizationString(PluginLocalizationKey.LoadSuccessful)}!";
                    this._eventAggregator.GetEvent<StatusBarUpdateEvent>().Publish(statusInfo);

                    RepositoryManager.SetCurrentDirectory(openFileDialog.FileName.Substring(0, openFileDialog.FileName.LastIndexOf('\\')));
                }
                catch (Exception ex)
                {
                    Shared.Helper.LogHelper.Error(ex.Message);
                    // The alert is owned by the main window and uses localized header, message and
                    // button text.
                    Telerik.Windows.Controls.DialogParameters d = new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = new System.Windows.Controls.TextBlock
                        {
                            FontSize = 14,
                            Text = $"{localizationService.GetLocalizationString(PluginLocalizationKey.Load)} ' {openFileDialog.FileName} ' {localizationService.GetLocalizationString(PluginLocalizationKey.LoadFailed)}!",
                            TextWrapping = TextWrapping.Wrap,
                            Width = 250,
                            VerticalAlignment = VerticalAlignment.Center
                        },

                        Owner = Application.Current.MainWindow as System.Windows.Controls.ContentControl,
                        Header = localizationService.GetLocalizationString(PluginLocalizationKey.Alert),
                        OkButtonContent = localizationService.GetLocalizationString(PluginLocalizationKey.OK)
                    };
                    Telerik.Windows.Controls.RadWindow.Alert(d);

                }
            }
        }

    }
}

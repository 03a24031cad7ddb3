/*
 * Builds the support window's text: a header block of product name, serial number, hardware
 * version and software version, followed by the contents of the application's log file. Commands
 * copy that text to the clipboard or save it as a text file. Both commands are enabled only while
 * the text is non-empty, and every change to LogMessage re-evaluates them.
 */
using CommonServiceLocator;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.IO;
using System.Text;
using System.Windows;
using Thorlabs.Device.Plugin.Model;
using Thorlabs.Device.Shared;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shell.Infrastructure;
using Thorlabs.Device.Shell.Localization;

namespace Thorlabs.Device.Shell.ViewModel
{
    public class SupportWindowViewModel : BindableBase
    {
        /// <summary>
        /// Fixed folder name used to locate the log file under the local application-data
        /// directory.
        /// </summary>
        private static readonly string _applicationName = "LCC25";

        public string FirmwareVersion = "Unavailable";
        /// <summary>
        /// Keeps the value "Unavailable" when the data service's query throws.
        /// </summary>
        public string HardwareVersion = "Unavailable";
        public string DeviceInfo;

        private string logMessage = "";
        public string LogMessage
        {
            get { return logMessage; }
            set
            {
                SetProperty(ref logMessage, value);
                // Both commands share CommandCanExecute, so each text change re-checks whether
                // they should be enabled.
                CopyCommand.RaiseCanExecuteChanged();
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public bool NeedExpanded
        {
            get
            {
                if (logMessage != "") return true;
                return false;
            }
        }

        public DelegateCommand CopyCommand { get; private set; }

        public DelegateCommand SaveCommand { get; private set; }

        public SupportWindowViewModel()
        {
            // The commands are created before loading, because setting LogMessage calls
            // RaiseCanExecuteChanged on them.
            CopyCommand = new DelegateCommand(CopyCommandExecute, CommandCanExecute);
            SaveCommand = new DelegateCommand(SaveCommandExecute, CommandCanExecute);
            LoadDeviceInfo();
            // Order matters: the device header is set first, and the log file text is appended to
            // it.
            LoadLogContent();
        }

        private void LoadDeviceInfo()
        {
            LCCDataService dataService = ServiceLocator.Current.GetInstance<LCCDataService>();
            try
            {
                // A failed query is swallowed and leaves the default hardware-version text, so the
                // header is still built.
                HardwareVersion = dataService.GetHardwareVersion();
            }
            catch
            {
                // ignored
            }

            DeviceInfo = $"Product Name : {ThorlabsProduct.ProductShortDisplayName}\r\n";
            DeviceInfo += $"Serial Number : {dataService.SerialNO}\r\n";
            DeviceInfo += $"Hardware Version : {HardwareVersion}\r\n";
            DeviceInfo += $"Software Version : {ThorlabsProduct.Version}\r\n";
            DeviceInfo += @"------------------------------------------------------------------------------------------------------------------------------" + "\r\n";
            // This assignment replaces any earlier text, which is why it must run before the log
            // is appended.
            LogMessage = DeviceInfo;
        }

        private void LoadLogContent()
        {
            // Get the logs directory under the user's appdata directory.
            string userAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The log is read from log.txt inside a folder for this application, nested in a fixed
            // vendor folder under local application data.
            string productNameFolder = userAppDataFolder + @"\Thorlabs\" + _applicationName;
            string fileName = Path.Combine(productNameFolder, "log.txt");
            try
            {
                if (File.Exists(fileName))
                {
                    string text = string.Empty;
                    using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
                    {
                        try
                        {
                            text = sr.ReadToEnd();
                        }
                        catch
                        {
                            // ignored
                        }
                    }

                    // A missing, empty or unreadable file leaves only the device header, since
                    // file and read errors are caught and ignored.
                    if (string.IsNullOrEmpty(text)) return;
                    LogMessage += text;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void CopyCommandExecute()
        {
            Clipboard.SetText(logMessage);
        }

        private void SaveCommandExecute()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Normal text file|*.txt",
                FileName = "log"
            };

            var result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                // File.Create overwrites any existing file with the chosen name.
                using (FileStream fs = File.Create(saveFileDialog.FileName))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(logMessage);
                }
            }
        }

        private bool CommandCanExecute()
        {
            if (string.IsNullOrEmpty(logMessage)) return false;
            return true;
        }
    }
}

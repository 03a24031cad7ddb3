/*
 * RefreshCommandExecute fetches the update document, picks the entry whose Name equals the product
 * name and compares its Version with the running assembly's; only a newer version sets CanUpdate,
 * and installerAddress is set whenever a version is found. DownloadCommand, enabled while
 * CanUpdate is true and no download runs, fetches the installer asynchronously, and
 * OnDownloadCompleted starts it unless the download was cancelled or failed. CancelDownload acts
 * through downloadClient, which is non-null only while a download runs. Each outcome is reported
 * through Message as a localized text.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Thorlabs.Device.Shared;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.Device.Shell.Localization;

namespace Thorlabs.Device.Shell.ViewModel
{
    /// <summary>
    /// Reads the update document at the UpdateAddress app setting, a JSON object whose Products
    /// list gives each product's Name, latest Version and Installer (relative to the document),
    /// and downloads the installer of a newer version.
    /// </summary>
    public class UpdateWindowViewModel : BindableBase
    {
        private static readonly LocalizationService localizationService = LocalizationService.GetInstance();

        private string latestVersion = "";
        private string message = "";
        private bool canUpdate;
        private bool isDownloading;
        private int downloadProgress;
        private Uri installerAddress;
        private WebClient downloadClient;

        public UpdateWindowViewModel()
        {
            RefreshCommand = new DelegateCommand(RefreshCommandExecute);
            // The check reads CanUpdate and IsDownloading, so their setters call
            // RaiseCanExecuteChanged to make bound buttons query it again.
            DownloadCommand = new DelegateCommand(DownloadCommandExecute, () => CanUpdate && !IsDownloading);
        }

        public DelegateCommand RefreshCommand { get; private set; }

        public DelegateCommand DownloadCommand { get; private set; }

        public string CurrentVersion => ThorlabsProduct.Version;

        public string LatestVersion
        {
            get { return latestVersion; }
            set { SetProperty(ref latestVersion, value); }
        }

        public string Message
        {
            get { return message; }
            set { SetProperty(ref message, value); }
        }

        public bool CanUpdate
        {
            get { return canUpdate; }
            set
            {
                SetProperty(ref canUpdate, value);
                DownloadCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                SetProperty(ref isDownloading, value);
                DownloadCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Percent of the installer downloaded.
        /// </summary>
        public int DownloadProgress
        {
            get { return downloadProgress; }
            set { SetProperty(ref downloadProgress, value); }
        }

        public void RefreshCommandExecute()
        {
            // Cleared first so that a failed refresh leaves no earlier result enabled.
            LatestVersion = "";
            CanUpdate = false;

            var address = ConfigurationManager.AppSettings["UpdateAddress"];
            string document;
            try
            {
                using (var client = new WebClient())
                {
                    // DownloadString blocks the calling thread until the whole document arrives or
                    // fails.
                    document = client.DownloadString(address);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e.Message);
                Message = localizationService.GetLocalizationString(ShellLocalizationKey.ServerUnavailable);
                return;
            }

            JToken product;
            try
            {
                // A missing Products member gives null through ?. and so VersionNotFound below,
                // whereas text that is not a JSON object, or Products items that can't be indexed
                // by "Name", throw and give ParsingError.
                product = JObject.Parse(document)["Products"]?.FirstOrDefault(p => (string)p["Name"] == ThorlabsProduct.ProductName);
            }
            catch (Exception e)
            {
                LogHelper.Error(e.Message);
                Message = localizationService.GetLocalizationString(ShellLocalizationKey.ParsingError);
                return;
            }

            Version latest;
            // Version.TryParse needs two to four numeric parts, so "2.1" passes and "2" fails; a
            // missing Version reaches it as null and fails too.
            if (product == null || !Version.TryParse((string)product["Version"], out latest))
            {
                Message = localizationService.GetLocalizationString(ShellLocalizationKey.VersionNotFound);
                return;
            }

            LatestVersion = latest.ToString();
            installerAddress = new Uri(new Uri(address), (string)product["Installer"] ?? "");
            CanUpdate = latest > new Version(CurrentVersion);
            Message = localizationService.GetLocalizationString(CanUpdate ? ShellLocalizationKey.CanUpdate : ShellLocalizationKey.NoNeedToUpdate);
        }

        /// <summary>
        /// Downloads the installer into the temporary folder and starts it once complete.
        /// </summary>
        private void DownloadCommandExecute()
        {
            // The file takes the installer's name from the URL path, so a file of that name
            // already in the temporary folder is overwritten.
            var file = Path.Combine(Path.GetTempPath(), Path.GetFileName(installerAddress.LocalPath));
            downloadClient = new WebClient();
            // WebClient raises these events through the synchronization context current when the
            // async call starts, so when started from the UI thread the handlers can set bound
            // properties directly.
            downloadClient.DownloadProgressChanged += (s, e) => DownloadProgress = e.ProgressPercentage;
            downloadClient.DownloadFileCompleted += (s, e) => OnDownloadCompleted(e, file);
            DownloadProgress = 0;
            // Set before the download starts so DownloadCommand turns disabled and a second click
            // can't start another download into the same file.
            IsDownloading = true;
            downloadClient.DownloadFileAsync(installerAddress, file);
        }

        private void OnDownloadCompleted(AsyncCompletedEventArgs e, string file)
        {
            // The client is released whatever the outcome, so a later CancelDownload finds null
            // and does nothing.
            IsDownloading = false;
            downloadClient.Dispose();
            downloadClient = null;
            // A cancelled download shows no message and does not start the partial file.
            if (e.Cancelled)
            {
                return;
            }

            if (e.Error != null)
            {
                LogHelper.Error(e.Error.Message);
                Message = localizationService.GetLocalizationString(ShellLocalizationKey.ServerUnavailable);
                return;
            }

            // The installer is started as a separate process; the view model does not wait for it.
            Process.Start(new ProcessStartInfo(file));
        }

        /// <summary>
        /// Stops a download still running; nothing happens otherwise.
        /// </summary>
        public void CancelDownload()
        {
            downloadClient?.CancelAsync();
        }
    }
}

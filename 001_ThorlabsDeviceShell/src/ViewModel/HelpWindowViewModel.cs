using Prism.Mvvm;
using Thorlabs.Device.Shared;
using Thorlabs.Device.Shell.Localization;
namespace Thorlabs.Device.Shell.ViewModel
{
    public class HelpWindowViewModel : BindableBase
    {
        private LocalizationService localizationService = LocalizationService.GetInstance();

        public HelpWindowViewModel()
        {
        }

        public string CurrentVersion
        {
            get
            {
                return ThorlabsProduct.Version;
            }
        }

        public string Rights
        {
            get
            {
                // Localized on each read, so the text reflects the language in force when the
                // binding reads it.
                return $@"©2020-2025 Thorlabs. {localizationService.GetLocalizationString(ShellLocalizationKey.Rights)}";
            }
        }

        public string ProductName
        {
            get
            {
                return ThorlabsProduct.ProductName;
            }
        }

        public string ProductLongDisplayName
        {
            get
            {
                return ThorlabsProduct.ProductLongDisplayName;
            }
        }

        public string ProductInfoUrl
        {
            get
            {
                return ThorlabsProduct.ProductInfoUrl;
            }
        }
    }
}

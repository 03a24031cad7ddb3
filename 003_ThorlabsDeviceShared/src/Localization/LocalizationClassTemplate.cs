using System.Windows;

namespace Thorlabs.Device.Shared.Localization
{
    /// <summary>
    /// Per key enum: the registered localization service, and the attached property that keeps the
    /// LocalString subscribers of an element alive as long as that element.
    /// </summary>
    public class LocalizationClassTemplate<TLocalizationKeyEnum>
    {
        protected static ILocalizationService service;

        public static readonly DependencyProperty SubscriberProperty = DependencyProperty.RegisterAttached(
            "Subscriber", typeof(object), typeof(LocalizationClassTemplate<TLocalizationKeyEnum>));
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace Thorlabs.Device.Shared.Localization
{
    /// <summary>
    /// This class  is responsible for holding the arguments of the subscribers method DoWork to update value in real time.
    /// </summary>
    /// <typeparam name="TLocalizationKeyEnum"></typeparam>
    class LocalizationSubscriber<TLocalizationKeyEnum>
    {
        /// <summary>
        /// Holds the target element, the property to set and the key, and writes the translated
        /// string into that property on every language change.
        /// </summary>
        private static readonly LocalizationManager manager = LocalizationManager.GetInstance();
        private object element;//the subscriber obj
        private PropertyInfo propertyInfo;
        private DependencyProperty dependencyProperty;
        private ILocalizationService localizationService;
        private TLocalizationKeyEnum kind;

        /// <summary>
        /// localization ctor
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="_localizationService"> localizationservice.</param>
        /// <param name="_propertyInfo"> the updated property.</param>
        /// <param name="_kind">the string value , such as btn_Close.</param>
        /// <param name="_dependencyProperty">the updated property when it has no CLR property, as an attached one.</param>
        public LocalizationSubscriber(object frameworkElement, ILocalizationService _localizationService, PropertyInfo _propertyInfo, TLocalizationKeyEnum _kind, DependencyProperty _dependencyProperty)
        {
            element = frameworkElement;
            localizationService = _localizationService;
            propertyInfo = _propertyInfo;
            dependencyProperty = _dependencyProperty;
            kind = _kind;
            // The weak handler keeps the manager from holding the element alive, and the
            // subscriber itself stays alive through the attached property set on the element, whose
            // list holds every subscriber of that element.
            WeakEventManager<LocalizationManager, LanguageChangedEventArgs>.AddHandler(manager, "LanguageChangedEvent", DoWork);//take the Weak Reference
        }
        /// <summary>
        /// Update the value of the subscriber attribute
        /// </summary>
        /// <param name="sender">the update sender</param>
        /// <param name="e">the updated value</param>
        private void DoWork(object sender, LanguageChangedEventArgs e)
        {
            //Update the value of the subscriber attribute.This function is called from the manager, register this function in the constructor.
            var text = localizationService.GetLocalizationString(kind);
            if (propertyInfo != null)
            {
                propertyInfo.SetValue(element, text);
            }
            else
            {
                (element as DependencyObject).SetValue(dependencyProperty, text);
            }
        }

    }

    /// <summary>
    /// Extension object, put this object when bind the enum value
    /// </summary>
    /// <typeparam name="TLocalizationKeyEnum"></typeparam>
    [MarkupExtensionReturnTypeAttribute(typeof(string))]
    public class LocalizationExtensionTemplate<TLocalizationKeyEnum> : MarkupExtension
    {
        private ILocalizationService localizationService;

        /// <summary>
        /// string value such as btn_Close
        /// </summary>
        public TLocalizationKeyEnum Kind { get; set; }

        public LocalizationExtensionTemplate(ILocalizationService _localizationService)
        {
            localizationService = _localizationService;
        }

        /// <summary>
        /// 1.create a frameworkElemt that have namechanged events and set the "subscriber attached property" to the "instance object outpus by propertyvalueProvider.targetobject".
        /// 2.Find the FrameworkElement to update based on the attached properties in the DoWork function
        /// 3every DoWork ,every element have a subscriber
        /// 4.Update and find the corresponding FrameworkElement through this step
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns>translation text</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget provideValueTarget = null;//provides values for wpf dependency properties and markupextension markup extension classes


            if ((provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget) != null)
            {
                var TargetObject = provideValueTarget.TargetObject;                             //get frameworkelement or convern datagridtextColumn object, the element you dragged.
                var baseType = provideValueTarget.TargetObject.GetType();                      
                // The target property's name is used to find the matching CLR property so the
                // subscriber can set it by reflection; without one it sets the dependency property.
                var propertyInfo = baseType.GetProperty(provideValueTarget.TargetProperty.ToString());  //get the property of the element you dragged.

                // In a shared context such as a template, returning the extension itself lets WPF
                // evaluate it again for each real element, where a subscriber can be attached.
                if (baseType.Name.EndsWith("SharedDp") || baseType==typeof(FrameworkElement))
                {
                    return this;
                }

                LocalizationSubscriber<TLocalizationKeyEnum> subscriber = new LocalizationSubscriber<TLocalizationKeyEnum>(TargetObject, localizationService,propertyInfo, Kind, provideValueTarget.TargetProperty as DependencyProperty);

                //Set Subscriber property attached to a dependency object, kept in a list so that
                //each localized property of the element keeps its own subscriber
                var subscribers = (TargetObject as DependencyObject).GetValue(LocalizationClassTemplate<TLocalizationKeyEnum>.SubscriberProperty) as List<object> ?? new List<object>();
                subscribers.Add(subscriber);
                (TargetObject as DependencyObject).SetValue(LocalizationClassTemplate<TLocalizationKeyEnum>.SubscriberProperty, subscribers);

                //convert label content into localized language
                return localizationService.GetLocalizationString(Kind);
            }

            // Without an IProvideValueTarget there is no element to update.
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Carrying the new language value
    /// </summary>

    public class LanguageChangedEventArgs : EventArgs
    {
        public string Language { get; set; }
    }
}

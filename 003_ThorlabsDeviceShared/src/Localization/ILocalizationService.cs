/*
 * Contract for looking up localized text by an enum key and switching the active language among a
 * listed set; each caller supplies its own key enum type.
 */
using System.Collections.Generic;

namespace Thorlabs.Device.Shared.Localization
{
    public interface ILocalizationService
    {
        /// <summary>
        /// 获取指定key的文本
        /// </summary>
        /// <typeparam name="TLocalizationKeyEnum">key枚举类型</typeparam>
        /// <param name="key">key枚举项</param>
        /// <returns></returns>
        string GetLocalizationString<TLocalizationKeyEnum>(TLocalizationKeyEnum key);

        void SetLanguage(string language);

        IReadOnlyList<string> Languages { get; }

        string CurrentLanguage { get; }
    }
}

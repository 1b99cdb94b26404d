using System;
using System.Linq;
using System.Windows;

namespace BatteryMonitor
{
    /// <summary>
    /// The language of the program: "zh" or "en". Setting it swaps the language dictionary
    /// (Lang/zh.xaml, Lang/en.xaml) in the application resources.
    /// </summary>
    public static class I18N
    {
        private static string currentLanguage = "zh";
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                // 只有中文和英文两种语言
                string language = value == "en" ? "en" : "zh";
                var dictionaries = Application.Current.Resources.MergedDictionaries;
                ResourceDictionary old = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("Lang/"));
                if (old != null)
                    dictionaries.Remove(old);
                dictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/Lang/" + language + ".xaml") });
                currentLanguage = language;
            }
        }
    }
}

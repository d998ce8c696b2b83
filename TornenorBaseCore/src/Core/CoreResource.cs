/*
 * Gives central access to interface strings and the WPF theme. Strings come from a ResourceManager
 * over the CoreStrings table of this assembly. The theme is a ResourceDictionary merged into the
 * resources of Application.Current, and the last one merged is remembered in a static field so
 * SetTheme can swap it out. The lazily created singleton mainly serves to load the default theme
 * the first time Instance is read; every other public member is static and works without it.
 */
using System;
using System.Resources;
using System.Windows;

namespace Tornenor.Base.Core
{
    /// <summary>
    /// 界面字符串和主题资源. 字符串取自随程序集发布的字符串表, 没有的键原样返回;
    /// 主题为 Tornenor.Base 程序集中 Themes/{主题名}.xaml, 合并到应用程序资源中.
    /// </summary>
    public class CoreResource
    {
        /// <summary>
        /// Used when the first instance is created and whenever LoadTheme gets a null or empty
        /// name.
        /// </summary>
        private const string DefaultTheme = "Black";

        private const string ThemeUriFormat = "pack://application:,,,/Tornenor.Base;component/Themes/{0}.xaml";

        private static CoreResource _instance;
        private static readonly object Locked = new object();
        private static readonly ResourceManager Strings =
            new ResourceManager("Tornenor.Base.Core.CoreStrings", typeof(CoreResource).Assembly);

        /// <summary>
        /// Remembers only the dictionary this class merged, so a theme switch removes just that one
        /// and leaves other merged dictionaries in place.
        /// </summary>
        private static ResourceDictionary _theme;

        /// <summary>
        /// 首次取实例时装入默认主题.
        /// </summary>
        private CoreResource()
        {
            if (Application.Current != null)
            {
                // Without a running Application no theme is loaded, and SetTheme would return
                // early anyway.
                SetTheme(DefaultTheme);
            }
        }

        public static CoreResource Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two racing threads from both constructing it.
                if (_instance == null)
                {
                    lock (Locked)
                    {
                        if (_instance == null)
                        {
                            _instance = new CoreResource();
                        }
                    }
                }
                return _instance;
            }
        }

        public static string GetString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            // ResourceManager.GetString returns null for a missing key, so the key itself is
            // shown; for example, an absent IDS_TRADE displays as IDS_TRADE.
            return Strings.GetString(key) ?? key;
        }

        /// <summary>
        /// 在应用程序资源中查找, 没有时返回 null.
        /// </summary>
        public static object FindRsource(string key)
        {
            return Application.Current == null ? null : Application.Current.TryFindResource(key);
        }

        /// <summary>
        /// 用指定主题替换当前主题.
        /// </summary>
        public static void SetTheme(string themeName)
        {
            if (Application.Current == null)
            {
                return;
            }
            // The new dictionary loads before anything is removed, so if loading fails the current
            // theme stays merged.
            var theme = LoadTheme(themeName);
            var merged = Application.Current.Resources.MergedDictionaries;
            if (_theme != null)
            {
                // Removing the previous theme keeps exactly one theme dictionary from this class
                // merged at a time.
                merged.Remove(_theme);
            }
            merged.Add(theme);
            _theme = theme;
        }

        /// <summary>
        /// 读取 owner 所在程序集中的资源字典, relativePath 如 "Themes/Generic.xaml".
        /// </summary>
        public static ResourceDictionary GetResourceDictionary(FrameworkElement owner, string relativePath)
        {
            var assemblyName = owner.GetType().Assembly.GetName().Name;
            var uri = new Uri(string.Format("pack://application:,,,/{0};component/{1}", assemblyName, relativePath.TrimStart('/')), UriKind.Absolute);
            return new ResourceDictionary { Source = uri };
        }

        private static ResourceDictionary LoadTheme(string themeName)
        {
            var name = string.IsNullOrEmpty(themeName) ? DefaultTheme : themeName;
            return new ResourceDictionary { Source = new Uri(string.Format(ThemeUriFormat, name), UriKind.Absolute) };
        }
    }
}

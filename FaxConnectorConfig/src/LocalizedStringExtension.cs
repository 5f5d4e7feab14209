using System;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Reflection;
using Meldanix.Localization;
using System.ComponentModel;

namespace FaxConnectorConfig
{
    /// <summary>
    /// localized string markup extension.
    /// </summary>
    [MarkupExtensionReturnType(typeof(String))]
    public class LocalizedStringExtension : MarkupExtension
    {
        #region variables

        private String _constant = String.Empty;
        #endregion

        #region constructor

        /// <summary>
        /// localized string extension constructor.
        /// </summary>
        public LocalizedStringExtension(String constant)
        {
            _constant = constant;
        }

        #endregion

        /// <summary>
        /// markup extension override that returns the value of the constant.
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider provider)
        {
            // In the designer, return the raw key so the XAML still renders without the string
            // tables.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return _constant;

            //punt - we are provided the dictionary and the string ex Some Assembly;STR_CONTSTRING
            var strings = _constant.Split(';');

                
            // A key of the form "Assembly;KEY" names its own dictionary. For example, "Some
            // Assembly;STR_X" loads "Some Assembly" and looks up STR_X. Any parts after the second
            // are ignored.
            if (strings.Length > 1)
            {
                //return the specfied dictionary.
                var assembly = Assembly.Load(strings[0]);
                if (assembly != null)
                {
                    return Strings.GetString(strings[1], assembly, Strings.StringEscapeType.XML);
                }
            }


            else
            {
                // get the xaml base url so that we can use this for localization.
                var service = provider.GetService(typeof(IUriContext)) as IUriContext;

                // Without an explicit assembly, take the assembly name from the XAML's base URI,
                // between the first "/" and the first ";".
                if (service != null && service.BaseUri != null)
                {
                    string xamlUri = service.BaseUri.LocalPath;
                    int strIdx = xamlUri.IndexOf("/");
                    int assemIdx = xamlUri.IndexOf(";");
                    if (strIdx > -1 && assemIdx > -1 && assemIdx > strIdx)
                    {
                        string assemblyName = xamlUri.Substring(strIdx + 1, assemIdx - strIdx - 1);
                        if (!string.IsNullOrEmpty(assemblyName))
                        {
                            var assembly = Assembly.Load(assemblyName);
                            if (assembly != null)
                            {
                                return Strings.GetString(_constant, assembly, Strings.StringEscapeType.XML);
                            }
                        }
                    }

                }

                // if this didn't work, then try default default.
                var defaultAssembly = Assembly.GetExecutingAssembly();
                // Fall back to this executable's own string tables when the XAML URI gives no
                // usable assembly.
                if (defaultAssembly != null)
                {
                    return Strings.GetString(_constant, defaultAssembly, Strings.StringEscapeType.XML);
                }


            }
            // Reached only when an explicit assembly could not be used, so the caller sees the key
            // itself.
            return _constant;
        }
    }
}

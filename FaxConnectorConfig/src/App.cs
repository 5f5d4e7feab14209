/*
 * Runs once, before the application starts, to pick the branding and set up culture-wide UI
 * defaults. The static constructor reads the OEMMode app setting into the shared OEMMode property
 * and shows a splash image chosen by that mode. It then overrides WPF and Infragistics metadata so
 * that elements format with the current culture. Metadata overrides must happen before any element
 * of the affected type exists, and the static constructor runs early enough for that.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Markup;
using System.Configuration;

using Meldanix.Integrations.Fax;

#endregion

namespace FaxConnectorConfig
{
    /// <summary>
    /// App entry point.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Shared branding mode, which the static constructor fills from the OEMMode setting.
        /// </summary>
        public static OEMMode OEMMode { get; set; }

        static App()
        {
            var oemModeString = ConfigurationManager.AppSettings.Get("OEMMode");
            var oemMode = OEMMode.Meldanix;
            // The return value is ignored, and the setting is matched against the members of
            // OEMMode.
            Enum.TryParse(oemModeString, out oemMode);
            OEMMode = oemMode;

            string splashImagePath;
            // Each listed mode gets its own splash image, and every other mode uses the default
            // image.
            switch (OEMMode)
            {
                case OEMMode.OEM_QuarevoTorsavel:
                    splashImagePath = "..\\Images\\OemImages\\QuarevoTorsavel\\FaxIntegration_splash.png";
                    break;
                case OEMMode.OEM_QuarevoIti:
                    splashImagePath = "..\\Images\\OemImages\\QuarevoElroDor\\FaxIntegration_splash.png";
                    break;
                case OEMMode.OEM_MiroRioECM:
                    splashImagePath = "..\\Images\\OemImages\\Mirorio\\FaxIntegration_splash.jpg";                    
                    break;
                default:
                    splashImagePath = "..\\Images\\FaxIntegration_splash-EP3.png";                    
                    break;
            }

            // The path is passed to SplashScreen as a resource name, and Show(true) makes the
            // splash close by itself once the application has loaded.
            var splash = new SplashScreen(splashImagePath); splash.Show(true);
            // Without this override, WPF elements format bound dates and numbers as en-US. This
            // override makes every FrameworkElement use the current culture's language tag.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    System.Windows.Markup.XmlLanguage.GetLanguage(
                        System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;

            // Infragistics text editors take their format provider from the same current culture,
            // and the calendar's Today button caption is replaced with a localized string.
            Infragistics.Windows.Editors.ValueEditor.FormatProviderProperty.OverrideMetadata(
                typeof(Infragistics.Windows.Editors.TextEditorBase),
                new FrameworkPropertyMetadata(cultureInfo));
            Infragistics.Windows.Editors.Resources.Customizer.SetCustomizedString("TodayButtonCaption", Meldanix.Localization.Strings.GetString("STR_RF_TODAYS_DATE_WITH_LABEL"));
        }
    }
}

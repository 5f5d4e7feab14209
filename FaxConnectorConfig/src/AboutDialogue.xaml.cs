using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Meldanix.Localization;
using System.Reflection;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class AboutDialogue : Window
    {
        /// <summary>
        /// Version Info
        /// </summary>
        public string VersionInfo { get; set; }

        /// <summary>
        /// AboutDialogue default constructor
        /// </summary>
        public AboutDialogue()
        {
            InitializeComponent();
            lblVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Name of the application
        /// </summary>
        public string ApplicationName
        {
            get
            {
                // Each case reads a localized resource key through Strings.GetString. The Meldanix
                // case and the default use the same key.
                switch (App.OEMMode)
                {
                    case OEMMode.OEM_QuarevoTorsavel:
                        return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME_OEM_FISERVE");
                    case OEMMode.OEM_QuarevoIti:
                        return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME_OEM_DIRECTOR");
                    case OEMMode.OEM_MiroRioECM:
                        return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME_OEM_MIRORIO");
                    case OEMMode.Meldanix:
                        return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME");
                    default:
                        return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME");
                }
            }
        }

        /// <summary>
        /// Path to the application's icon
        /// </summary>
        public string IconPath
        {
            get
            {
                // Meldanix and any unlisted mode share the standard icon.
                switch (App.OEMMode)
                {
                    case OEMMode.OEM_QuarevoTorsavel:
                        return @"..\Images\OemImages\QuarevoTorsavel\Application.png";
                    case OEMMode.OEM_QuarevoIti:
                        return @"..\Images\OemImages\QuarevoITIDirector\Application.png";
                    case OEMMode.OEM_MiroRioECM:
                        return @"..\Images\OemImages\Mirorio\Icon.png";
                    case OEMMode.Meldanix:
                        return @"..\Images\Fax_Integration_newstyle14_32.png";
                    default:
                        return @"..\Images\Fax_Integration_newstyle14_32.png";
                }
            }
        }

        /// <summary>
        /// The full copyright text
        /// </summary>
        public string CopyrightString
        {
            get
            {
                // The Meldanix line always comes first. OEM editions add one more line after a
                // newline, and all other modes show the single line.
                string copyright = "© Meldanix Software";
                // For OEM_QuarevoIti the result is "© Meldanix Software\n© Quarevo-ITI", so two
                // lines are shown.
                switch (App.OEMMode)
                {
                    case OEMMode.OEM_QuarevoTorsavel:
                        copyright += "\n© Quarevo";
                        break;
                    case OEMMode.OEM_QuarevoIti:
                        copyright += "\n© Quarevo-ITI";
                        break;
                    case OEMMode.OEM_MiroRioECM:
                        copyright += "\n© Mirorio";
                        break;
                    default:
                        break;
                }
                return copyright;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is never set here, so the window only closes and returns no choice to
            // its caller.
            Close();
        }
    }
}

/*
 * Code-behind for a modal user search window. The constructor sets localized Infragistics filter
 * texts, and OK closes the window with a true result.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CM = System.ComponentModel;
using Meldanix.Localization;
namespace FaxConnectorConfig
{
    /// <summary>
    /// Interaction logic for UserNameSearchControl.xaml
    /// </summary>
    public partial class UserSearchControl : Window
    {

        public UserSearchControl()
        {
            InitializeComponent();
            // These are static Infragistics customizer calls, so the Custom, Blanks and NonBlanks
            // labels apply beyond this window.
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("SR_FilterDropDownItem_Custom", Strings.GetString("STR_RF_USERMAP_CUSTOM"));
            Infragistics.Windows.Resources.Customizer.SetCustomizedString("SpecialFilterOperand_Blanks_DisplayContent", Strings.GetString("STR_RF_USERMAP_BLANKS"));
            Infragistics.Windows.Resources.Customizer.SetCustomizedString("SpecialFilterOperand_NonBlanks_DisplayContent", Strings.GetString("STR_RF_USERMAP_NONBLANKS"));
        }

        

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // A true DialogResult makes the caller's ShowDialog return true.
            this.DialogResult = true;
            this.Close();
        }
    }
}

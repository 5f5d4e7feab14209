/*
 * A WPF user control for editing a rule: it puts each combo box back on its first entry when the
 * selection is cleared, and exposes a fixed control name and a PropertyChanged event.
 */
using Meldanix.Integrations.Fax;
using System.ComponentModel;
using System.Windows.Controls;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Interaction logic for RuleControl.xaml
    /// </summary>
    public partial class RuleControl : UserControl, INotifyPropertyChanged
    {
        public RuleControl()
        {
            InitializeComponent();
        }

        #region IMainControl Members

        public string ControlName { get { return "RuleControl"; } }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var runHandler = this.PropertyChanged;

            if (runHandler != null)
                runHandler(this, new PropertyChangedEventArgs(name));

        }
        #endregion


        private void scanQueueComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (scanQueueComboBox.SelectedIndex == -1)
                scanQueueComboBox.SelectedIndex = 0;
        }


        private void archiveComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With three items, a cleared selection becomes index 0. With no items, it stays at
            // -1, since index 0 would not exist.
            if (archiveComboBox.SelectedIndex == -1 && archiveComboBox.Items.Count > 0)
            {
                archiveComboBox.SelectedIndex = 0;
            }
        }

    }
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Meldanix.Localization;
using System.Diagnostics;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Interaction logic for EventViewerControl.xaml
    /// </summary>
    public partial class EventViewerControl : UserControl
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public EventViewerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads selected Fax Service Machine's event entries
        /// </summary>
        public void LoadEventEntries()
        {
            // Any failure, such as an error reading the log from the machine, empties the grid and
            // is reported.
            try
            {
                // Only a FaxServiceMachine DataContext loads entries. Any other DataContext leaves
                // the grid unchanged.
                if (DataContext is FaxServiceMachine)
                {
                    IEnumerable<EventLogEntry> eventEntries = (DataContext as FaxServiceMachine).GetEventLog();

                    presentEvents.DataSource = null;
                    Binding myBinding = new Binding();
                    myBinding.Source = eventEntries;
                    presentEvents.SetBinding(Infragistics.Windows.DataPresenter.XamDataPresenter.DataSourceProperty, myBinding);
                }
            }
            catch (System.Exception ex)
            {
                presentEvents.DataSource = null;
                MessageBox.Show(Window.GetWindow(this), string.Format(Strings.GetString("STR_RF_EVENT_LOG") + "\n" + Strings.GetString("STR_RF_EXCEPTION") + "\n{0}", ex.Message), Strings.GetString("STR_RF_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Event Viewer control name
        /// </summary>
        public static string ControlName
        {
            get
            {
                return Strings.GetString("STR_RF_EVENT_LOG");
            }
        }
    }
}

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
            // Any failure, such as an error reading the log from the machine, is swallowed, and
            // the grid keeps whatever it showed before.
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
            catch
            {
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

/*
 * Edits the fax connector's global settings for the FaxServiceMachine set as the control's
 * DataContext. The two password boxes are kept in step by hand: a DataContext change moves the
 * machine's PropertyChanged subscription and refills both boxes, a "Configuration" change refills
 * them again, and each PasswordChanged handler writes back only a value that differs. The test
 * button disables itself, runs the machine's connection test on a thread-pool thread, stores the
 * result in ServiceStatus and is re-enabled on the UI thread afterwards.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading;
using Meldanix.Integrations.Fax;
using Meldanix.Localization;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Interaction logic for GlobalSettingsControl.xaml
    /// </summary>
    public partial class GlobalSettingsControl : UserControl, INotifyPropertyChanged
    {
        #region Construction 
        /// <summary>
        /// Constructs a global settings control.
        /// </summary>
        public GlobalSettingsControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Construction Strings

        /// <summary>
        /// Looked up from the localized strings on every get; nothing is cached.
        /// </summary>
        public static string ControlName
        {
            get { return Strings.GetString("STR_RF_SETTINGS"); }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void RaisePropertyChanged(string name)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// Password boxes cannot be bound, so they are filled from the machine's configuration
        /// here and write back on change. An unchanged password is not written, so showing the
        /// panel does not mark the configuration modified.
        /// </summary>
        private void settingsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the shown machine is listened to, so a replaced configuration (discard,
            // import) fills the boxes again.
            FaxServiceMachine oldMachine = e.OldValue as FaxServiceMachine;
            // Detaching from the old machine stops its later configuration changes from
            // overwriting the boxes for the machine now shown.
            if (oldMachine != null)
            {
                oldMachine.PropertyChanged -= machine_PropertyChanged;
            }
            FaxServiceMachine newMachine = e.NewValue as FaxServiceMachine;
            if (newMachine != null)
            {
                newMachine.PropertyChanged += machine_PropertyChanged;
            }
            this.fillPasswords();
        }

        private void machine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names, such as ServiceStatus set after a connection test, do not
            // refill the boxes.
            if (e.PropertyName == "Configuration")
            {
                this.fillPasswords();
            }
        }

        private void fillPasswords()
        {
            FaxServiceMachine machine = this.DataContext as FaxServiceMachine;
            // With no machine or no configuration, the boxes keep whatever they held before.
            if (machine != null && machine.Configuration != null)
            {
                // Setting Password raises PasswordChanged, but the handlers then find equal values
                // and write nothing back.
                this.dmsPasswordBox.Password = machine.Configuration.OnBasePassword ?? string.Empty;
                this.rightFaxPasswordBox.Password = machine.Configuration.RightFaxPassword ?? string.Empty;
            }
        }

        private void dmsPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            FaxServiceMachine machine = this.DataContext as FaxServiceMachine;
            // Null and empty count as equal, so a null stored password with an empty box stays
            // null instead of becoming "".
            if (machine != null && machine.Configuration != null && (machine.Configuration.OnBasePassword ?? string.Empty) != this.dmsPasswordBox.Password)
            {
                machine.Configuration.OnBasePassword = this.dmsPasswordBox.Password;
            }
        }

        private void rightFaxPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            FaxServiceMachine machine = this.DataContext as FaxServiceMachine;
            // Same comparison as for the OnBase password, applied to the RightFax password.
            if (machine != null && machine.Configuration != null && (machine.Configuration.RightFaxPassword ?? string.Empty) != this.rightFaxPasswordBox.Password)
            {
                machine.Configuration.RightFaxPassword = this.rightFaxPasswordBox.Password;
            }
        }

        private void Test_Click(object sender, RoutedEventArgs e)
        {
            // Disabled before queuing so that a second click cannot start overlapping tests; only
            // the finally block in the callback enables it again.
            this.testConnectionButton.IsEnabled = false;
            // The machine is taken from the DataContext of settingsControl now, on the UI thread,
            // and handed to the worker as its state.
            ThreadPool.QueueUserWorkItem(new WaitCallback(testConnectionsCallback), this.settingsControl.DataContext);
        }
        private void testConnectionsCallback(object state)
        {
            try
            {
                FaxServiceMachine machine = state as FaxServiceMachine;
                // The configuration values are read when the worker runs, not when the button was
                // clicked.
                FaxConnectorServiceConfiguration config = machine.Configuration;
                machine.ServiceStatus = machine.TestConnections(
                    config.OnBaseURL, config.OnBaseUserName, config.OnBasePassword,
                    config.ServerName, config.RightFaxUserName, config.RightFaxPassword,
                    config.UseNTAuthentication);
            }
            finally
            {
                // Runs even if the test throws, so the button never stays disabled; Invoke is
                // needed because the button may only be touched on its dispatcher's thread.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () =>
                {
                    this.testConnectionButton.IsEnabled = true;
                }));
            }
        }
    }
}

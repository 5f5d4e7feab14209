using Meldanix.Integrations.Fax;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Interaction logic for ServiceStatusControl.xaml
    /// </summary>
    public partial class ServiceStatusControl : UserControl
    {
        #region private fields
        
        private Timer refreshTimer = null;
        private TimerCallback callback = null;
        /// <summary>
        /// One flag per instance; volatile so the wait loop in StopPolling re-reads it on each
        /// pass.
        /// </summary>
        private volatile bool _timerRunning = false;
        #endregion //private fields

        #region Public Dependency Properties

        public static readonly DependencyProperty CurrentRulesEngineStatusProperty = DependencyProperty.Register("CurrentRulesEngineStatus", typeof(RulesEngineStatus), typeof(ServiceStatusControl), new UIPropertyMetadata());

        #endregion



        public ServiceStatusControl()
        {
            InitializeComponent();

            callback = new TimerCallback(refreshMethod);
            
            // Create the refresh timer; it stays idle until the control is attached to a parent
            refreshTimer = new Timer(callback, null, Timeout.Infinite, Timeout.Infinite);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // This enables polling on connecting to the parent control, and stops polling when disconnected
            // This is to prevent a memory leak on AppDomain Unload, which would prevent
            //  us from updating the config file
            if (refreshTimer != null)
            {
                if (oldParent == null)
                {
                    // Attaching to a parent fires the first refresh at once, then every 5000 ms.
                    // Leaving a parent only pauses the timer, so a later attach can restart it.
                    refreshTimer.Change(0, 5000);
                }
                else
                {
                    refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            
            base.OnVisualParentChanged(oldParent);
        }

        public void StopPolling()
        {
            refreshTimer.Dispose();
            // Dispose stops new ticks but does not wait for a callback already running; this waits
            // until that callback clears the flag, running the dispatcher's queue meanwhile so that
            // a callback waiting in Dispatcher.Invoke for this thread can finish.
            while (_timerRunning)
            {
                // Do not exit until the timer stops
                // This will prevent problems when unloading the app domain
                Dispatcher.Invoke(DispatcherPriority.Background, (Action)(() => { }));
            }

            // Once this is null, parent changes no longer touch the timer.
            refreshTimer = null;
        }

        #region IMainControl Members

        void refreshMethod(object state)
        {
            _timerRunning = true;

            try
            {
                // Invoke blocks this timer thread until the UI thread has run the delegate at
                // Background priority, so the flag covers the UI work too.
                Dispatcher.Invoke(DispatcherPriority.Background, (Action)(() =>
                {
                    try
                    {
                        // Refetch data from the main AppDomain twice - once for the rules engine status, once for the service status
                        // Done like so, to avoid explicitly spinning up a thread, which could be problematic during a recycle of the server
                        FaxServiceMachine svcMachine = this.DataContext as FaxServiceMachine;
                        if (svcMachine != null)
                        {
                            this.CurrentRulesEngineStatus = svcMachine.GetRulesEngineStatus();

                            ServiceStatus svcStatus = svcMachine.GetServiceStatus();

                            // Set the data in the AppDomain - this ensures that we capture the process times
                            svcMachine.ServiceStatus.Status = svcStatus.Status;
                        }

                        // Forces the text blocks to re-read their sources on every tick, whether
                        // or not the source raised a change notification.
                        System.Windows.Data.BindingExpression bindingExpressionUpTime = upTime.GetBindingExpression(TextBlock.TextProperty);
                        if (bindingExpressionUpTime != null)
                        {
                            bindingExpressionUpTime.UpdateTarget();
                        }

                        System.Windows.Data.BindingExpression bindingExpressionStatus = status.GetBindingExpression(TextBlock.TextProperty);
                        if (bindingExpressionStatus != null)
                        {
                            bindingExpressionStatus.UpdateTarget();
                        }
                    }
                    catch
                    {
                        // Ignore all exceptions

                        // This is to avoid errors after exiting the screen
                        // whereby AppDomains are unloaded while the connector service is not reachable
                        // which causes exceptions because we're trying to access something that is no longer available
                    }

                }));
            }
            finally
            {
                // Cleared in finally so StopPolling cannot wait forever after a failed Invoke.
                _timerRunning = false;
            }
        }

        public string ControlName
        {
            get { return "Status"; }
        }

        public RulesEngineStatus CurrentRulesEngineStatus
        {
            get { return (RulesEngineStatus)GetValue(CurrentRulesEngineStatusProperty); }
            set { SetValue(CurrentRulesEngineStatusProperty, value); }
        }
        #endregion

        private void currentActivity_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                activityList.AppendText(this.currentActivity.Text + Environment.NewLine);
                // LineCount is -1 while layout information is unavailable, so this avoids
                // scrolling to a negative line.
                if (activityList.LineCount > 0)
                {
                    activityList.ScrollToLine(this.activityList.LineCount - 1);
                }

                // if there are too many lines in the activity list, delete a few of the oldest
                if (activityList.LineCount > 500)
                {
                    string tempTextValue = activityList.Text;
                    int index = tempTextValue.IndexOf(Environment.NewLine);
                    activityList.Text = tempTextValue.Remove(0, index + Environment.NewLine.Length);
                }
            }
            catch
            {
                // ignore all text exceptions here
            }
        }

        private void btnClearActivity_Click(object sender, RoutedEventArgs e)
        {
            activityList.Text = String.Empty;
            activityList.ScrollToLine(0);
        }
    }
}

/*
 * Provides the administration panel that marks faxes as processed or unprocessed on the
 * FaxServiceMachine held in DataContext, either by user and date range or by a typed list of fax
 * handles. It can also fetch one fax's XML, write it to a temp file and open it. Mark requests
 * take a callback that posts the result dialog back through the SynchronizationContext captured at
 * construction. panelButtonsEnabled keeps the action buttons disabled from the start of a request
 * until that posted callback runs. Temp files are collected in _tempFiles and deleted when the
 * application exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Meldanix.Integrations.Fax;
using Meldanix.Integrations.Fax.Interfaces;
using Meldanix.Localization;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Interaction logic for AdministrationControl.xaml
    /// </summary>
    public partial class AdministrationControl
    {
        /// <summary>
        /// Items source for userComboBox; index 0 of this list is treated as the "everyone" choice
        /// by markFaxesButton_Click.
        /// </summary>
        private List<PermissionObject> _users = null;
        /// <summary>
        /// Paths of XML files written by examineFaxXMLButton_Click, kept until Current_Exit deletes
        /// them.
        /// </summary>
        private List<string> _tempFiles = new List<string>();
        /// <summary>
        /// Captured when the control is constructed, so it holds whatever context that thread has;
        /// the mark callbacks post to it to reach the UI.
        /// </summary>
        private SynchronizationContext _uiSyncContext = SynchronizationContext.Current;

        /// <summary>
        /// Creates an AdministrationControl
        /// </summary>
        public AdministrationControl()
        {
            this.InitializeComponent();

            // Subscribing to application exit, not to unloading of the control, keeps temp files
            // alive while an external viewer may still have them open.
            Application.Current.Exit += new ExitEventHandler(Current_Exit);
        }

        private void Current_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            // Each deletion is tried separately, and failures are swallowed, so one locked or
            // already removed file does not stop cleanup of the rest.
            foreach (string file in _tempFiles)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                }
            }
        }

        public static string ControlName
        {
            get
            {
                return Strings.GetString("STR_RF_ADMINISTRATION");
            }
        }

        #region Public Properties

        public List<PermissionObject> Users
        {
            get
            {
                return _users;
            }
            set
            {
                // List equality is by reference here, so assigning the same list instance again
                // does not reset the combo box selection.
                if ((_users == null) || (!_users.Equals(value)))
                {
                    _users = value;
                    userComboBox.ItemsSource = _users;
                    // Selecting index 0 defaults the panel to the first entry, which the mark
                    // handler reads as everyone.
                    userComboBox.SelectedIndex = 0;
                }
            }
        }

        #endregion

        private void markFaxesButton_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);

            bool mark = (markRadioButton.IsChecked == true);
            // A missing or blank start date becomes DateTime.MinValue, leaving the range open at
            // that end; the end date below becomes MaxValue the same way, so two empty pickers
            // cover every date.
            DateTime startD = (startDate.Value == null || string.IsNullOrWhiteSpace(startDate.Value.ToString()))
                ? DateTime.MinValue
                : (DateTime)startDate.Value;
            DateTime endD = (endDate.Value == null || string.IsNullOrWhiteSpace(endDate.Value.ToString()))
                ? DateTime.MaxValue
                : (DateTime)endDate.Value;
            PermissionObject permObj = null;
            // Index 0 is not passed through as a selected user; an empty PermissionObject is sent
            // instead.
            if (userComboBox.SelectedIndex != 0)
            {
                permObj = userComboBox.SelectedItem as PermissionObject;
            }
            else
            {
                permObj = new PermissionObject();  // allows Everyone to be selected
            }

            MessageBoxResult result = MessageBox.Show(
                parentWindow,
                Strings.GetString("STR_RF_FAX_RESET_WARNING"),
                Strings.GetString("STR_RF_ARE_YOU_SURE"),
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No);

            if (result == MessageBoxResult.Yes)
            {
                // The name is read on the UI thread before the call so the posted callback can
                // label the count without touching DataContext later.
                string machineName = (this.DataContext as FaxServiceMachine).ToString();
                // Buttons stay disabled until the completion callback posts back; only that
                // callback re-enables them on this path.
                this.panelButtonsEnabled(false);
                (this.DataContext as FaxServiceMachine).MarkFaxes(mark, permObj, startD, endD,
                    delegate(int count)
                    {
                        SendOrPostCallback callback = new SendOrPostCallback(delegate(object state)
                        {
                            MessageBox.Show(
                                parentWindow,
                                machineName + "\n" + Strings.GetString("STR_RF_FAXES_MODIFIED_COUNT", count),
                                Strings.GetString("STR_RF_NOTICE"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);

                            this.panelButtonsEnabled(true);
                        });
                        // Posting through the captured context runs the dialog and the re-enable
                        // on that context, whatever thread MarkFaxes invokes the callback on.
                        _uiSyncContext.Post(callback, null);
                    });
            }
        }

        private void markFaxesByHandleButton_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);

            // just get the contents of the filed and let the MarkFaxesByHandles function do the parsing
            try
            {
                bool mark = (markRadioButton.IsChecked == true);

                // Splits on spaces, semicolons and commas and drops empties, so "12, 15;;20" gives
                // "12", "15", "20"; the pieces stay strings and are not parsed here.
                string[] blockStrings = faxHandleBlock.Text.Split(new char[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Input with no handles at all does nothing: no confirmation and no error.
                if (blockStrings.Length > 0)
                {
                    List<object> handles = new List<object>();
                    foreach (string str in blockStrings)
                    {
                        handles.Add(str);
                    }

                    MessageBoxResult result = MessageBox.Show(
                        parentWindow,
                        Strings.GetString("STR_RF_FAX_RESET_WARNING"),
                        Strings.GetString("STR_RF_ARE_YOU_SURE"),
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxResult.No);

                    string machineName = (this.DataContext as FaxServiceMachine).ToString();
                    if (result == MessageBoxResult.Yes)
                    {
                        this.panelButtonsEnabled(false);
                        (this.DataContext as FaxServiceMachine).MarkFaxesByHandles(mark, handles, delegate(int count)
                        {
                            SendOrPostCallback callback = new SendOrPostCallback(delegate(object state)
                            {
                                MessageBox.Show(
                                    parentWindow,
                                    machineName + "\n" + Strings.GetString("STR_RF_FAXES_MODIFIED_COUNT", count),
                                    Strings.GetString("STR_RF_NOTICE"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk);

                                this.panelButtonsEnabled(true);
                            });
                            // Same marshalling as in markFaxesButton_Click: the notice and the
                            // button re-enable run on the captured context.
                            _uiSyncContext.Post(callback, null);
                        });
                    }
                }
            }
            catch
            {
                // Only exceptions thrown synchronously inside the try reach here; this resets the
                // buttons in case they were already disabled.
                MessageBox.Show(
                    parentWindow,
                    Strings.GetString("STR_RF_FAX_RESET_HANDLE_ERROR"),
                    Strings.GetString("STR_RF_ERROR"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK);

                this.panelButtonsEnabled(true);
            }
        }

        /// <summary>
        /// Helper function to switch the state of the buttons on the panel while faxes are being reset.
        /// </summary>
        /// <param name="enable"></param>
        private void panelButtonsEnabled(bool enable)
        {
            this.markFaxesButton.IsEnabled = enable;
            this.markFaxesByHandleButton.IsEnabled = enable;
            this.examineFaxXMLButton.IsEnabled = enable;
            // The progress indicator is shown exactly while the buttons are disabled.
            this.resetInProgress.Visibility = enable ? Visibility.Collapsed : Visibility.Visible;
        }

        private void examineFaxXMLButton_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(examineFaxXMLTextBox.Text))
            {
                string handleStr = examineFaxXMLTextBox.Text;

                int handle;

                // A handle must parse as an int unless the machine's server type is Biscom, which
                // accepts any non-empty text; the original text, not the parsed number, is what
                // gets sent.
                if (!(int.TryParse(handleStr, out handle)
                    || (this.DataContext as FaxServiceMachine).FaxServerType == FaxServerType.Biscom))
                {
                    MessageBox.Show(
                        Window.GetWindow(this),
                        Strings.GetString("STR_RF_INVALID_HANDLE"),
                        Strings.GetString("STR_RF_ERROR"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        MessageBoxResult.OK);
                }
                else
                {
                    // An empty or null result is reported as a failure for this handle rather than
                    // opening an empty file.
                    string xml = (this.DataContext as FaxServiceMachine).GetFaxXML(handleStr);
                    if (!string.IsNullOrEmpty(xml))
                    {
                        // A new GUID for each request keeps repeated lookups of the same handle
                        // from overwriting a file that may still be open.
                        string tempFile = Path.GetTempPath() + Guid.NewGuid().ToString() + ".xml";
                        using (FileStream fileStream = File.OpenWrite(tempFile))
                        {
                            StreamWriter writer = new StreamWriter(fileStream);
                            writer.AutoFlush = true;
                            writer.Write(xml);
                            writer.Close();
                        }
                        // Recorded only after the write completes, so Current_Exit deletes it
                        // along with the others.
                        _tempFiles.Add(tempFile);
                        // Process.Start can return null when no new process is started, hence the
                        // check; disposing releases only this handle, and the launched program
                        // keeps running.
                        var childProcess = Process.Start(tempFile);
                        if (childProcess != null)
                        {
                            childProcess.Dispose();
                        }
                    }
                    else
                    {
                        MessageBox.Show(
                            Window.GetWindow(this),
                            Strings.GetString("STR_RF_FAILED_TO_GET_XML", handleStr),
                            Strings.GetString("STR_RF_ERROR"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error,
                            MessageBoxResult.OK);
                    }
                }
            }
        }

        /// <summary>
        /// The user list is the shown machine's fax users, "All" first.
        /// </summary>
        private void thisControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FaxServiceMachine machine = this.DataContext as FaxServiceMachine;
            // With no machine in DataContext, the user list is cleared.
            this.Users = machine == null ? null : machine.FaxUserList;
        }

        private void userOrHandleCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against the event firing before both grids exist, for example while the XAML
            // is still being loaded.
            if (userGrid != null && handleGrid != null)
            {
                // Index 0 shows the handle entry grid; any other index shows the user and date
                // range grid.
                if (this.userOrHandleCombo.SelectedIndex == 0)
                {
                    userGrid.Visibility = Visibility.Collapsed;
                    handleGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    handleGrid.Visibility = Visibility.Collapsed;
                    userGrid.Visibility = Visibility.Visible;
                }
            }
        }
    }
}

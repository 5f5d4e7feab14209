/*
 * Backs the main configuration window: it keeps a tree of connected fax service machines, each
 * with child nodes for global settings, administration, the event viewer and its rules, and
 * carries out the commands the window binds to. Each command object is handed this view model and
 * calls one of its public methods. Those methods edit the selected machine's Configuration, keep
 * the rules node's children in the same order as Configuration.Rules, and set
 * IsConfigurationDirty. Two dictionaries map each machine to its root node and to its rules node;
 * attemptConnect fills them through generateTreeViewItem, and disconnect empties them.
 * Communication exceptions that reach the dispatcher are shown to the user and end the connection
 * to the selected machine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Meldanix.Integrations.Fax;
using Meldanix.Localization;
using Microsoft.Win32;
using DataPresenter = Infragistics.Windows.DataPresenter;
using System.ServiceModel;

namespace FaxConnectorConfig
{
    class MainWindowViewModel : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Each command is created in the constructor with a reference to this view model, and it
        /// calls back into the matching public method below.
        /// </summary>
        public ICommand AddRuleCommand { get; set; }
        public ICommand DeleteRuleCommand { get; set; }
        public ICommand RenameRuleCommand { get; set; }
        public ICommand CopyRuleCommand { get; set; }
        public ICommand FindRuleCommand { get; set; }
        public ICommand MoveRuleUpCommand { get; set; }
        public ICommand MoveRuleDownCommand { get; set; }
        public ICommand ConnectCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand DisconnectCommand { get; set; }
        public ICommand PauseCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand DiscardCommand { get; set; }
        public ICommand ExitCommand { get; set; }
        public ICommand RefreshEventsCommand { get; set; }

        #region Dependency Properties

        /// <summary>
        /// The registered names match the CLR wrapper properties below, so bindings by name and
        /// GetValue/SetValue reach the same value.
        /// </summary>
        public readonly DependencyProperty SelectedFaxServiceMachineProperty
            = DependencyProperty.Register("SelectedFaxServiceMachine", typeof(FaxServiceMachine), typeof(MainWindowViewModel));

        public readonly DependencyProperty FaxServiceMachineTreeProperty
            = DependencyProperty.Register("FaxServiceMachineTree", typeof(ObservableCollection<TreeViewItemViewModel>), typeof(MainWindowViewModel));

        public readonly DependencyProperty ViewPanelProperty
            = DependencyProperty.Register("ViewPanel", typeof(UserControl), typeof(MainWindowViewModel));

        #endregion

        #region Controls

        /// <summary>
        /// One instance of each panel control is shared by every machine's nodes of that kind, so
        /// the control shows whichever node is currently selected rather than holding one copy per
        /// machine.
        /// </summary>
        AdministrationControl _administrationControl = new AdministrationControl();
        ServiceStatusControl _serviceStatusControl = new ServiceStatusControl();
        GlobalSettingsControl _globalSettingsControl = new GlobalSettingsControl();
        EventViewerControl _eventViewerControl = new EventViewerControl();
        RuleControl _ruleControl = new RuleControl();

        #endregion

        /// <summary>
        /// The begin-processing text is read once here and reused whenever the selected machine is
        /// not running.
        /// </summary>
        string _beginProcessingText = Strings.GetString("STR_RF_BEGIN_PROCESSING");

        #region Properties

        public MainWindowViewModel()
        {
            // The tree and both dictionaries must exist before attemptConnect runs, because it
            // scans the tree for duplicates and generateTreeViewItem adds entries to the rules
            // map.
            this.FaxServiceMachineTree = new ObservableCollection<TreeViewItemViewModel>();
            this.AddRuleCommand = new AddRuleCommand(this);
            this.DeleteRuleCommand = new DeleteRuleCommand(this);
            this.RenameRuleCommand = new RenameRuleCommand(this);
            this.CopyRuleCommand = new CopyRuleCommand(this);
            this.FindRuleCommand = new FindRuleCommand(this);
            this.MoveRuleUpCommand = new MoveRuleUpCommand(this);
            this.MoveRuleDownCommand = new MoveRuleDownCommand(this);
            this.ConnectCommand = new ConnectCommand(this);
            this.DisconnectCommand = new DisconnectCommand(this);
            this.PauseCommand = new PauseCommand(this);
            this.SaveCommand = new SaveCommand(this);
            this.ImportCommand = new ImportCommand(this);
            this.ExportCommand = new ExportCommand(this);
            this.DiscardCommand = new DiscardCommand(this);
            this.ExitCommand = new ExitCommand(this);
            this.RefreshEventsCommand = new RefreshEventsCommand(this);
            this.faxServiceMachineToRootNode = new Dictionary<FaxServiceMachine, TreeViewItemViewModel>();
            this.faxServiceMachineToRulesNode = new Dictionary<FaxServiceMachine, TreeViewItemViewModel>();

            // Connect to the local machine as default
            this.attemptConnect(Environment.MachineName, true);

            // The handler is attached after the local connection attempt, so a failure in that
            // attempt is left to attemptConnect's own catch.
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        }

		/// <summary>
		/// Only communication-related exception types are handled here. Any other type leaves
		/// e.Handled false, so the dispatcher's default handling still applies to it.
		/// </summary>
		private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
            // Each listed type is matched with its subclasses (endpoint not found, typed faults);
            // QuotaExceededException and MsmqException do not derive from CommunicationException.
            if (e.Exception is CommunicationException ||
                e.Exception is FaultException ||
                e.Exception is ProtocolException ||
                e.Exception is CommunicationObjectFaultedException ||
                e.Exception is CommunicationObjectAbortedException ||
                e.Exception is ChannelTerminatedException ||
                e.Exception is QuotaExceededException ||
                e.Exception is MsmqException ||
                e.Exception is MessageHeaderException ||
                e.Exception is AddressAlreadyInUseException)
            {
                // The message combines the localized error text, the exception's full type name
                // and its quoted message, separated by blank lines.
                string errorMessage = Strings.GetString("STR_RF_COMMUNICATION_ERROR") + "\n\n" +
                    e.Exception.GetType().ToString() + "\n\n\"" +
                    e.Exception.Message + "\"";

                MessageBox.Show(errorMessage, Strings.GetString("STR_RF_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error);
                // Marking the exception handled keeps the dispatcher from treating it as unhandled
                // after the user closes the message box.
                e.Handled = true;
                
                // Disconnect swallows its own exceptions, so a second failure while dropping the
                // selected machine cannot escape this handler.
                this.Disconnect();

                return;
            }
		}

		#region ViewPanel

		public UserControl ViewPanel
        {
            get { return (UserControl)GetValue(ViewPanelProperty); }
            set { SetValue(ViewPanelProperty, value); }
        }

        #endregion

        #region SelectedFaxServiceMachine

        public FaxServiceMachine SelectedFaxServiceMachine
        {
            get { return (FaxServiceMachine)GetValue(SelectedFaxServiceMachineProperty); }
            // PauseButtonText depends on the selected machine, so the change is announced here.
            // Only assignments made through this wrapper raise it; a WPF binding that writes the
            // dependency property calls SetValue directly.
            set { SetValue(SelectedFaxServiceMachineProperty, value); this.RaisePropertyChanged("PauseButtonText"); }
        }

        #endregion

        /// <summary>
        /// The pause button offers to pause a running service and to begin processing otherwise.
        /// </summary>
        public string PauseButtonText
        {
            get
            {
                FaxServiceMachine machine = this.SelectedFaxServiceMachine;
                // A null selection or any status other than Running yields the begin-processing
                // text.
                if (machine != null && machine.ServiceStatus.Status == ServiceControllerStatus.Running)
                {
                    return Strings.GetString("STR_RF_PAUSE");
                }
                return _beginProcessingText;
            }
        }

        #region FaxServiceMachineTree

        public ObservableCollection<TreeViewItemViewModel> FaxServiceMachineTree
        {
            get
            {
                return (ObservableCollection<TreeViewItemViewModel>)GetValue(FaxServiceMachineTreeProperty);
            }
            set
            {
                SetValue(FaxServiceMachineTreeProperty, value);
            }
        }

        #endregion

        #region faxServiceMachineToRootNode

        Dictionary<FaxServiceMachine, TreeViewItemViewModel> faxServiceMachineToRootNode { get; set; }

        #endregion

        #region faxServiceMachineToRulesNode

        Dictionary<FaxServiceMachine, TreeViewItemViewModel> faxServiceMachineToRulesNode { get; set; }

        #endregion

        #region ApplicationName

        public string ApplicationName
        {
            get
            {
                // Each OEM mode picks its own localized product name, and any other mode falls
                // back to the standard name.
                switch (App.OEMMode)
                {
                case OEMMode.OEM_QuarevoTorsavel:
                    return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME_OEM_FISERVE");

                case OEMMode.OEM_QuarevoIti:
                    return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME_OEM_DIRECTOR");

                case OEMMode.OEM_MiroRioECM:
                    return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME_OEM_MIRORIO");

                default:
                    return Strings.GetString("STR_RF_FAX_CONNECTOR_NAME");
                }
            }
        }

        #endregion

        public string IconPath
        {
            get
            {
                // The paths are relative and are chosen by the same OEM mode switch as
                // ApplicationName.
                switch (App.OEMMode)
                {
                case OEMMode.OEM_QuarevoTorsavel:
                    return @"..\Images\OemImages\QuarevoTorsavel\Application.png";

				case OEMMode.OEM_QuarevoIti:
					return @"..\Images\OemImages\QuarevoITIDirector\Application.png";

                case OEMMode.OEM_MiroRioECM:
                    return@"..\Images\OemImages\Mirorio\Icon.png";

                default:
                    return @"..\Images\Fax_Integration_newstyle14_32.png";
                }
            }
        }

        #endregion

        #region ICommand Methods

        public void AddRule()
        {
            try
            {
                // The dialog gets this view model as its DataContext and only supplies the new
                // rule name.
                ManageRule manageRule = new ManageRule(Window.GetWindow(this));
                manageRule.DataContext = this;
                manageRule.Title = Strings.GetString("STR_RF_ADD_NEW_RULE");
                manageRule.Owner = Application.Current.MainWindow;
                manageRule.ShowDialog();

                // ShowDialog has returned by this point. DialogResult is null or false when the
                // user cancels, and then nothing is added.
                if (manageRule.DialogResult == true)
                {
                    // Every collection and sub-object is created empty here so that editors and
                    // CopyRule can iterate them without null checks.
                    FaxRule faxRule = new FaxRule();
                    faxRule.Name = manageRule.RuleName;
                    faxRule.ArchivalInfo = new FaxRule.ArchivalSettings();
                    faxRule.ArchivalInfo.KeywordMappings = new List<FaxRule.ArchivalSettings.KeywordMapping>();
                    faxRule.ArchivalInfo.ScanQueue = new FaxRule.ArchivalSettings.OnBaseScanQueue();
                    faxRule.Permissions = new FaxRule.RulePermissions();
                    faxRule.Permissions.PermissionObjects = new List<PermissionObject>();
                    faxRule.Conditions = new List<FaxRule.RuleCondition>();
                    faxRule.FaxStatusesToArchive = new List<int> { 6 };
                    faxRule.Enabled = true;
                    faxRule.HonorProcessDateRange = true;

                    // The rule is appended to Configuration.Rules and its node is appended to the
                    // rules node, so both end with it at the same index, which MoveRuleUp and
                    // MoveRuleDown rely on.
                    this.SelectedFaxServiceMachine.Configuration.Rules.Add(faxRule);

                    // This lookup requires a selected machine that is still in the rules map. A
                    // null selection or a missing key throws, and the catch below reports it.
                    TreeViewItemViewModel ruleNode = this.addRuleInternal(faxServiceMachineToRulesNode[SelectedFaxServiceMachine], faxRule);
                    ruleNode.IsSelected = true;

                    this.SelectedFaxServiceMachine.IsConfigurationDirty = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Strings.GetString("STR_RF_NEW_RULE_ERROR") + "\n" + Strings.GetString("STR_RF_EXCEPTION") + "\n{0}", ex.Message));
            }
        }

        /// <summary>
        /// The node must be a rule node whose DataContext is a RuleViewModel. After confirmation,
        /// the rule is removed from the configuration and the node is removed from its parent.
        /// </summary>
        public void DeleteRule(TreeViewItemViewModel ruleNode)
        {
            if (MessageBox.Show(Strings.GetString("STR_RF_DELETE_RULE_CONFIRM",(ruleNode.DataContext as RuleViewModel).Rule.Name), Strings.GetString("STR_RF_DELETE_RULE"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                this.SelectedFaxServiceMachine.Configuration.Rules.Remove((ruleNode.DataContext as RuleViewModel).Rule);
                this.SelectedFaxServiceMachine.IsConfigurationDirty = true;

                // Removing by reference keeps the remaining nodes in the same relative order as
                // the remaining rules.
                ruleNode.Parent.Children.Remove(ruleNode);
            }
        }

        /// <summary>
        /// Opens the find rule dialog window
        /// </summary>
        public void FindRule()
        {
            FindRuleControl findRuleControl = new FindRuleControl();
            // The dialog works on the live children of the selected machine's rules node, so its
            // records are the tree nodes themselves.
            findRuleControl.DataContext = faxServiceMachineToRulesNode[SelectedFaxServiceMachine].Children;
            findRuleControl.Title = Strings.GetString("STR_RF_FIND_RULE");
            findRuleControl.Owner = Application.Current.MainWindow;

            var result = findRuleControl.ShowDialog();
            if (result == true)
            {
                // Only the first selected record is used; with no selection, nothing changes.
                if(findRuleControl.rulesGrid.SelectedItems.Records.Count > 0)
                {
                    DataPresenter.DataRecord record = findRuleControl.rulesGrid.SelectedItems.Records[0] as DataPresenter.DataRecord;

                    if (record != null)
                    {
                        // Setting IsSelected on the found node selects it in the tree, which shows
                        // its rule panel.
                        TreeViewItemViewModel found = record.DataItem as TreeViewItemViewModel;
                        found.IsSelected = true;
                    }
                }
            }
        }

        public void RenameRule(TreeViewItemViewModel ruleNode)
        {
            ManageRule manageRule = new ManageRule(Window.GetWindow(this));

            // The dialog gets the rule's RuleViewModel and is prefilled with the current name.
            manageRule.DataContext = ruleNode.DataContext;
            manageRule.Title = Strings.GetString("STR_RF_RENAME_RULE");
            manageRule.RuleName = (ruleNode.DataContext as RuleViewModel).Rule.Name;

            manageRule.Owner = Application.Current.MainWindow;
            manageRule.ShowDialog();

            if (manageRule.DialogResult == true)
            {
                (ruleNode.DataContext as RuleViewModel).Rule.Name = manageRule.RuleName;
                // The tree label follows automatically, because addRuleInternal binds the node's
                // Name to the rule's Name.
                this.SelectedFaxServiceMachine.IsConfigurationDirty = true;
            }
        }

        public void MoveRuleUp(TreeViewItemViewModel ruleNode)
        {
            // The node's index among its siblings is used directly as its index in
            // Configuration.Rules, so both lists must hold the same rules in the same order.
            ObservableCollection<TreeViewItemViewModel> siblings = ruleNode.Parent.Children;

            int index = siblings.IndexOf(ruleNode);

            if (index > 0)
            {
                // Example: rules [A,B,C] and C at index 2. The tree becomes [A,C,B]; removing C
                // gives [A,B], and inserting at 1 gives [A,C,B] again. At index 0 nothing happens.
                ruleNode.Parent.Children.Move(index, index - 1);

                FaxServiceMachine machine = ruleNode.Machine;
                FaxRule rule = (ruleNode.DataContext as RuleViewModel).Rule;

                machine.Configuration.Rules.Remove(rule);
                machine.Configuration.Rules.Insert(index - 1, rule);

                machine.IsConfigurationDirty = true;
            }
        }

        /// <summary>
        /// Mirror of MoveRuleUp, and it relies on the same index correspondence between the tree
        /// and Configuration.Rules.
        /// </summary>
        public void MoveRuleDown(TreeViewItemViewModel ruleNode)
        {
            ObservableCollection<TreeViewItemViewModel> siblings = ruleNode.Parent.Children;

            int index = siblings.IndexOf(ruleNode);
            int lastIndex = siblings.Count - 1;

            // Example: rules [A,B,C] and B at index 1. Removing B gives [A,C], and inserting at 2
            // gives [A,C,B], which matches the moved tree. The last rule is left in place.
            if (index < lastIndex)
            {
                ruleNode.Parent.Children.Move(index, index + 1);

                FaxServiceMachine machine = ruleNode.Machine;
                FaxRule rule = (ruleNode.DataContext as RuleViewModel).Rule;

                machine.Configuration.Rules.Remove(rule);
                machine.Configuration.Rules.Insert(index + 1, rule);

                machine.IsConfigurationDirty = true;
            }
        }

        public void Pause()
        {
            // The decision uses a fresh status query rather than the cached ServiceStatus, which
            // may be stale.
            if (this.SelectedFaxServiceMachine.GetServiceStatus().Status == ServiceControllerStatus.Running)
            {
                this.SelectedFaxServiceMachine.Pause();
            }
            else
            {
                MessageBoxResult result = MessageBoxResult.Yes;

                if (this.SelectedFaxServiceMachine.IsConfigurationDirty)
                {
                    // With unsaved edits the user is warned before processing starts, and the
                    // default answer is No. Without edits, result stays Yes and the service runs.
                    result = MessageBox.Show(Strings.GetString("STR_RF_UNPAUSE_WARNING"), Strings.GetString("STR_RF_WARNING"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                }

                if (result == MessageBoxResult.Yes)
                {
                    this.SelectedFaxServiceMachine.Run();
                }
            }

            // The cached status is refreshed after either action, and the button text is
            // re-evaluated against it.
            this.SelectedFaxServiceMachine.ServiceStatus = this.SelectedFaxServiceMachine.GetServiceStatus();
            this.RaisePropertyChanged("PauseButtonText");
        }

        public void SaveConfiguration()
        {
            ServiceStatus serviceStatus = this.SelectedFaxServiceMachine.GetServiceStatus();
            MessageBoxResult result = MessageBoxResult.None;
            // Only a running service triggers the confirmation, whose default is Yes. A stopped or
            // paused service is saved without asking, which the second half of the condition below
            // allows.
            if (serviceStatus.Status == ServiceControllerStatus.Running)
            {
                result = MessageBox.Show(Strings.GetString("STR_RF_SAVE_WARNING"), Strings.GetString("STR_RF_ARE_YOU_SURE"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
            }

            if (result == MessageBoxResult.Yes || serviceStatus.Status != ServiceControllerStatus.Running)
            {
                // SaveConfiguration reports failure through its return value, which is shown here
                // as an error box.
                if (!this.SelectedFaxServiceMachine.SaveConfiguration())
                {
                    MessageBox.Show(Strings.GetString("STR_RF_SAVE_FAILED"), Strings.GetString("STR_RF_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public void DiscardConfiguration()
        {
            // The default button is No, so pressing Enter keeps the edits.
            MessageBoxResult result = MessageBox.Show(Strings.GetString("STR_RF_DISCARD_CONFIG"), Strings.GetString("STR_RF_ARE_YOU_SURE"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (result == MessageBoxResult.Yes)
            {
                FaxServiceMachine machine = this.SelectedFaxServiceMachine;
                if (machine != null)
                {
                    machine.DiscardConfiguration();
                    // The handler is attached to the Configuration present after discarding, so
                    // later edits to it keep marking the machine dirty.
                    machine.Configuration.PropertyChanged += Configuration_PropertyChanged;
                }

                // The rules node is rebuilt from the discarded-to configuration. loadRules clears
                // it again, but it returns early without clearing when the configuration or its
                // rules are null.
                TreeViewItemViewModel rulesNode = faxServiceMachineToRulesNode[machine];
                rulesNode.Children.Clear();
                this.loadRules(rulesNode);
            }
        }

        public void Connect(string machineName)
        {
            // Unlike the start-up connection, a manual connect reports failures to the user.
            this.attemptConnect(machineName, false);
        }

        public void Disconnect()
        {
            // Every exception is swallowed, since this method is also called from the dispatcher
            // exception handler.
            try
            {
                FaxServiceMachine machine = this.SelectedFaxServiceMachine;
                this.disconnect(machine);
            }
            catch
            {
            }
        }

        void disconnect(FaxServiceMachine machine)
        {
            if (machine != null)
            {
                // With unsaved edits the user may save first. Answering No drops the edits, and
                // the save result is not checked here.
                if (machine.IsConfigurationDirty)
                {
                    MessageBoxResult result = MessageBox.Show(Strings.GetString("STR_RF_CONFIG_MODIFIED_ALERT", machine.ToString()), Strings.GetString("STR_RF_SAVE_CHANGES"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        machine.SaveConfiguration();
                    }
                }
                // The root node is removed from the tree and from both maps before the machine
                // disconnects. The machine must be present in the root map, or this lookup throws.
                this.FaxServiceMachineTree.Remove(this.faxServiceMachineToRootNode[machine]);
                this.faxServiceMachineToRootNode.Remove(machine);
                this.faxServiceMachineToRulesNode.Remove(machine);
                machine.Disconnect();
            }
        }

        public void Exit()
        {
            // Status polling stops before the machines are dropped.
            _serviceStatusControl.StopPolling();

            // The keys are copied first because disconnect removes entries from
            // faxServiceMachineToRootNode. Removing entries while enumerating the dictionary would
            // throw InvalidOperationException.
            var machines = new List<FaxServiceMachine>();
            foreach (var item in this.faxServiceMachineToRootNode)
            {
                machines.Add(item.Key);
            }

            foreach (var machine in machines)
            {
                this.disconnect(machine);
            }
        }

        public void RefreshEvents()
        {
            // Reloads the shared event viewer control's entries.
            _eventViewerControl.LoadEventEntries();
        }

        public void ImportConfiguration()
        {
            FaxServiceMachine machine = this.SelectedFaxServiceMachine;
            if (machine != null)
            {
                OpenFileDialog open = new OpenFileDialog();
                open.DefaultExt = ".XML";
                open.Filter = "XML files (.xml)|*.xml";
                // With no selected machine, or when the dialog is cancelled, nothing happens.
                if (open.ShowDialog() == true)
                {
                    string fileName = open.FileName;
                    try
                    {
                        using (StreamReader file = new StreamReader(fileName))
                        {
                            string xmlConfiguration = file.ReadToEnd();
                            // The whole file is passed as one XML string. The rules tree is then
                            // rebuilt, and the change handler is attached to the configuration
                            // present after the import.
                            machine.ImportConfiguration(xmlConfiguration);
                            this.loadRules(faxServiceMachineToRulesNode[SelectedFaxServiceMachine]);
                            machine.Configuration.PropertyChanged += Configuration_PropertyChanged;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read, import and reload failures are all reported in this one error box.
                        MessageBox.Show(string.Format(Strings.GetString("STR_RF_IMPORT_FAILED") + "\n" + Strings.GetString("STR_RF_EXCEPTION") + "\n{0}", ex.Message), Strings.GetString("STR_RF_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        public void ExportConfiguration()
        {
            FaxServiceMachine machine = this.SelectedFaxServiceMachine;
            if (machine != null)
            {
                SaveFileDialog saveFile = new SaveFileDialog();
                // The suggested file name gets the .XML default extension if the user types none.
                saveFile.FileName = "FaxServiceConfiguration";
                saveFile.DefaultExt = ".XML";
                saveFile.Filter = "XML files (.xml)|*.xml";
                if (saveFile.ShowDialog() == true)
                {
                    string fileName = saveFile.FileName;
                    // The XML is produced before the try block, so an exception here is not
                    // reported by this method's message box.
                    string xmlConfiguration = machine.ExportConfiguration();
                    try
                    {
                        // Passing false to StreamWriter overwrites an existing file instead of
                        // appending to it.
                        using (StreamWriter outputFile = new StreamWriter(fileName, false))
                        {
                            outputFile.Write(xmlConfiguration);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(Strings.GetString("STR_RF_SAVE_FAILED") + "\n" + Strings.GetString("STR_RF_EXCEPTION") + "\n{0}", ex.Message), Strings.GetString("STR_RF_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        void attemptConnect(string machineName, bool silentlyFail)
        {
            try
            {
                // Names compare case-insensitively, so connecting to an already listed machine
                // returns silently without a second node.
                foreach (TreeViewItemViewModel existingMachine in this.FaxServiceMachineTree)
                {
                    if(string.Equals(existingMachine.Machine.Name, machineName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                }

                FaxServiceMachine machine = new FaxServiceMachine(machineName);
                // When Connect returns false, no node is added and no message is shown, even if
                // silentlyFail is false.
                if (machine.Connect())
                {
                    // The connection test result becomes the cached status, which the tree nodes
                    // and the pause button read.
                    machine.ServiceStatus = machine.TestConnections();
                    // A machine without a configuration gets an empty one with an empty rule list,
                    // so generateTreeViewItem can subscribe to it and loadRules can iterate it.
                    if (machine.Configuration == null)
                    {
                        machine.Configuration = new FaxConnectorServiceConfiguration();
                        machine.Configuration.Rules = new List<FaxRule>();
                    }

                    // generateTreeViewItem registers the rules node itself, and the root node is
                    // registered here afterwards.
                    TreeViewItemViewModel root = generateTreeViewItem(machine);

                    this.FaxServiceMachineTree.Add(root);
                    this.faxServiceMachineToRootNode.Add(machine, root);
                }
            }
            catch (Exception ex)
            {
                if (!silentlyFail)
                {
                    MessageBox.Show(string.Format(Strings.GetString("STR_RF_COULD_NOT_CONNECT", machineName) + "\n{0}", ex.Message), Strings.GetString("STR_RF_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        TreeViewItemViewModel generateTreeViewItem(FaxServiceMachine machine)
        {
            // Any property change on this configuration marks the selected machine dirty and may
            // invalidate the cached status.
            machine.Configuration.PropertyChanged += Configuration_PropertyChanged;

            TreeViewItemViewModel root = new TreeViewItemViewModel(machine);

            // The root's label is bound to the machine's Name instead of being copied once.
            Binding rootNameBinding = new Binding("Name") { Source = machine };
            BindingOperations.SetBinding(root, TreeViewItemViewModel.NameProperty, rootNameBinding);
            root.IsExpanded = true;
            // Exactly one of the root and the General node starts selected. The status panel opens
            // when the status is valid, and the settings panel opens otherwise so the connection
            // details can be fixed.
            root.IsSelected = machine.IsServiceStatusValid;
            root.Icon = generateTreeIcon("Machine.png");
            root.Panel = _serviceStatusControl;

            TreeViewItemViewModel general = new TreeViewItemViewModel(machine);
            general.Name = GlobalSettingsControl.ControlName;
            general.Parent = root;
            general.IsSelected = !machine.IsServiceStatusValid;
            general.Icon = generateTreeIcon("Settings.png");
            general.Panel = _globalSettingsControl;
            root.Children.Add(general);

            TreeViewItemViewModel administration = new TreeViewItemViewModel(machine);
            administration.Name = AdministrationControl.ControlName;
            administration.Parent = root;
            administration.Icon = generateTreeIcon("Administration.png");
            administration.Panel = _administrationControl;
            // Administration is enabled only while the machine's service status is valid.
            this.bindToIsServiceStatusValid(administration, machine);
            root.Children.Add(administration);

            TreeViewItemViewModel eventViewer = new TreeViewItemViewModel(machine);
            eventViewer.Name = EventViewerControl.ControlName;
            eventViewer.Parent = root;
            eventViewer.Icon = generateTreeIcon("EventLog.png");
            eventViewer.Panel = _eventViewerControl;
            root.Children.Add(eventViewer);

            TreeViewItemViewModel rules = new TreeViewItemViewModel(machine);
            rules.Name = Strings.GetString("STR_RF_RULES");
            rules.Parent = root;
            rules.Icon = generateTreeIcon("Rules.png");
            rules.IsExpanded = true;
            // The rules node has no Panel of its own, and like Administration it is disabled while
            // the status is invalid.
            this.bindToIsServiceStatusValid(rules, machine);
            root.Children.Add(rules);

            // The rules node must be in the map before loadRules runs, since later rule commands
            // look it up by machine.
            this.faxServiceMachineToRulesNode.Add(machine, rules);

            this.loadRules(rules);

            return root;
        }

        void bindToIsServiceStatusValid(TreeViewItemViewModel node, FaxServiceMachine machine)
        {
            // The binding keeps the node's IsEnabled tied to the machine's IsServiceStatusValid,
            // so Configuration_PropertyChanged setting it false disables these nodes.
            Binding isEnabledBinding = new Binding("IsServiceStatusValid") { Source = machine };
            BindingOperations.SetBinding(node, TreeViewItemViewModel.IsEnabledProperty, isEnabledBinding);
        }

        void loadRules(TreeViewItemViewModel rulesNode)
        {
            // When the machine, configuration or rule list is null, the method returns before
            // clearing, so any existing children stay.
            if (rulesNode.Machine == null || rulesNode.Machine.Configuration == null || rulesNode.Machine.Configuration.Rules == null)
            {
                return;
            }

            // Children are rebuilt in Configuration.Rules order, which gives the index
            // correspondence the move methods depend on.
            rulesNode.Children.Clear();

            foreach (FaxRule rule in rulesNode.Machine.Configuration.Rules)
            {
                this.addRuleInternal(rulesNode, rule);
            }
        }

        TreeViewItemViewModel addRuleInternal(TreeViewItemViewModel rulesNode, FaxRule rule)
        {
            // Each rule node belongs to the same machine as its rules node. Its label and its
            // enabled-icon state are bound to the rule's Name and Enabled.
            TreeViewItemViewModel ruleNode = new TreeViewItemViewModel(rulesNode.Machine);
            Binding ruleNameBinding = new Binding("Name") { Source = rule };
            BindingOperations.SetBinding(ruleNode, TreeViewItemViewModel.NameProperty, ruleNameBinding);

            ruleNode.Parent = rulesNode;
            ruleNode.Icon = generateTreeIcon("Rule.png");

            Binding enabledIconBinding = new Binding("Enabled") { Source = rule };
            BindingOperations.SetBinding(ruleNode, TreeViewItemViewModel.IsIconEnabledProperty, enabledIconBinding);
            // Every rule node shares the single rule control. The RuleViewModel set as DataContext
            // is what other methods cast to in order to reach the rule.
            ruleNode.Panel = _ruleControl;
            ruleNode.DataContext = new RuleViewModel(rulesNode.Machine, rule);

            // The node is appended at the end, matching a rule appended at the end of
            // Configuration.Rules.
            rulesNode.Children.Add(ruleNode);

            return ruleNode;
        }

        #region Copy Rule Change

        /// <summary>
        /// Display Copy Rule dialog to capture new rule name and
        /// then generate tree view item for the copied rule
        /// </summary>
        /// <param name="sourceRule">the source rule to be copied</param>
        public void CopyRule(FaxRule sourceRule)
        {
            ManageRule manageRule = new ManageRule(Window.GetWindow(this));

            // The dialog is prefilled with the source name, so an unchanged name produces a second
            // rule with the same name.
            manageRule.DataContext = this;
            manageRule.Title = Strings.GetString("STR_RF_COPY_RULE");
            manageRule.RuleName = sourceRule.Name;

            manageRule.Owner = Application.Current.MainWindow;
            manageRule.ShowDialog();

            if (manageRule.DialogResult == true)
            {
                FaxRule newRule = new FaxRule();

                newRule.Name = manageRule.RuleName;
                // New sub-objects and lists are built for the copy so editing it does not change
                // the source. The source's ArchivalInfo, ScanQueue, Conditions, KeywordMappings
                // and Permissions must be non-null.
                newRule.ArchivalInfo = new FaxRule.ArchivalSettings();
                newRule.ArchivalInfo.ArchiveDocumentTypeID = sourceRule.ArchivalInfo.ArchiveDocumentTypeID;
                newRule.ArchivalInfo.FaxXMLDocumentTypeID = sourceRule.ArchivalInfo.FaxXMLDocumentTypeID;
                newRule.ArchivalInfo.KeywordMappings = new List<FaxRule.ArchivalSettings.KeywordMapping>();
                foreach (var mapping in sourceRule.ArchivalInfo.KeywordMappings)
                {
                    FaxRule.ArchivalSettings.KeywordMapping newMapping = new FaxRule.ArchivalSettings.KeywordMapping();
                    newMapping.FaxProperty = mapping.FaxProperty;
                    newMapping.ID = mapping.ID;
                    newMapping.RecordID = mapping.RecordID;
                    newMapping.Type = mapping.Type;


                    newRule.ArchivalInfo.KeywordMappings.Add(newMapping);
                }

                newRule.ArchivalInfo.ScanQueue = new FaxRule.ArchivalSettings.OnBaseScanQueue();
                newRule.ArchivalInfo.ScanQueue.AddDocumentsToSeparateBatches = sourceRule.ArchivalInfo.ScanQueue.AddDocumentsToSeparateBatches;
                newRule.ArchivalInfo.ScanQueue.ID = sourceRule.ArchivalInfo.ScanQueue.ID;
                newRule.ArchivalInfo.ScanQueue.InitialStatus = sourceRule.ArchivalInfo.ScanQueue.InitialStatus;

                newRule.Conditions = new List<FaxRule.RuleCondition>();
                foreach (var condition in sourceRule.Conditions)
                {
                    FaxRule.RuleCondition newCondition = new FaxRule.RuleCondition();
                    newCondition.CompareValues = new List<FaxRule.RuleCondition.CompareValue>();
                    foreach (var value in condition.CompareValues)
                    {
                        FaxRule.RuleCondition.CompareValue newValue = new FaxRule.RuleCondition.CompareValue();
                        newValue.Value = value.Value;
                        newCondition.CompareValues.Add(newValue);
                    }
                    newCondition.Operator = condition.Operator;
                    newCondition.RightFaxProperty = condition.RightFaxProperty;
                    newRule.Conditions.Add(newCondition);
                }

                newRule.Enabled = sourceRule.Enabled;
                // The status list is copied into a new list, so changes to one rule's list do not
                // appear in the other.
                newRule.FaxStatusesToArchive = new List<int>(sourceRule.FaxStatusesToArchive);
                newRule.HonorProcessDateRange = sourceRule.HonorProcessDateRange;
                newRule.Permissions = new FaxRule.RulePermissions();
                newRule.Permissions.PermissionObjects = new List<PermissionObject>();
                // The permissions list is new, but it holds the same PermissionObject instances as
                // the source, so changes to an element are seen by both rules.
                foreach (var permission in sourceRule.Permissions.PermissionObjects)
                {
                    newRule.Permissions.PermissionObjects.Add(permission);
                }
                newRule.ProcessEndDate = sourceRule.ProcessEndDate;
                newRule.ProcessStartDate = sourceRule.ProcessStartDate;

                // The copy is appended at the end of the list, not next to its source.
                this.SelectedFaxServiceMachine.Configuration.Rules.Add(newRule);

                TreeViewItemViewModel ruleNode = this.addRuleInternal(faxServiceMachineToRulesNode[SelectedFaxServiceMachine], newRule);
                ruleNode.IsSelected = true;

                this.SelectedFaxServiceMachine.IsConfigurationDirty = true;
            }
        }

        #endregion

        void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The dirty flag is set on the currently selected machine, not on the sender.
            this.SelectedFaxServiceMachine.IsConfigurationDirty = true;

            // Changing the document-server credentials or URL resets that server's status to
            // Unknown. Clearing IsServiceStatusValid then disables the Administration and Rules
            // nodes through their bindings.
            if (e.PropertyName == "OnBasePassword" || e.PropertyName == "OnBaseURL" || e.PropertyName == "OnBaseUserName")
            {
                this.SelectedFaxServiceMachine.ServiceStatus.DMSStatus = ServerStatus.Unknown;
                this.SelectedFaxServiceMachine.IsServiceStatusValid = false;
            }
            else if (e.PropertyName == "RightFaxPassword" || e.PropertyName == "RightFaxUserName" || e.PropertyName == "ServerName")
            {
                // The same happens for the fax server's credentials or server name, with the fax
                // status reset instead.
                this.SelectedFaxServiceMachine.ServiceStatus.FaxStatus = ServerStatus.Unknown;
                this.SelectedFaxServiceMachine.IsServiceStatusValid = false;
            }
        }

        BitmapImage generateTreeIcon(string iconName)
        {
            // BeginInit and EndInit bracket the UriSource assignment, so the image is loaded with
            // the source already set.
            BitmapImage icon = new BitmapImage();
            icon.BeginInit();
            // The pack URI points to a resource compiled into the FaxConnectorConfig assembly
            // under Images/TreeView.
            icon.UriSource = new Uri(string.Format("pack://application:,,,/FaxConnectorConfig;component/Images/TreeView/{0}", iconName));
            icon.EndInit();

            return icon;
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}

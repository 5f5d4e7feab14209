using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Meldanix.Integrations.Fax;

namespace FaxConnectorConfig
{
    /// <summary>
    /// DeleteRuleCommand, derived from ICommand, implements a command to remove a rule
    /// from a FaxServiceMachine
    /// </summary>
    class DeleteRuleCommand : ICommand
    {
        /// <summary>
        /// _vm, this handle to our Main Window ModelView is required
        /// in order to respond to the command parameter, which is a rule node
        /// from the tree control on that ModelView
        /// </summary>
        private MainWindowViewModel _vm;

        /// <summary>
        /// Default constructor, saves a handle to the main window ModelView
        /// </summary>
        /// <param name="vm">parent ModelView</param>
        public DeleteRuleCommand(MainWindowViewModel vm)
        {
            // vm may be null, in which case CanExecute always returns false.
            _vm = vm;
        }
        
        /// <summary>
        /// CanExecute, here is where we qualify the command to be sure it is safe to execute
        /// </summary>
        /// <param name="parameter">object passed to command, expecting a TreeViewItemViewModel</param>
        /// <returns>true if safe to execute</returns>
        public bool CanExecute(object parameter)
        {
            Boolean result = true;
            TreeViewItemViewModel node = parameter as TreeViewItemViewModel;

            // The command is enabled only with a machine selected and a rule node. The node is
            // checked for null before its DataContext is read. The test parses as (DataContext is
            // RuleViewModel) == false, so a null DataContext also disables the command.
            if (_vm == null || _vm.SelectedFaxServiceMachine == null || node == null ||
                node.DataContext is RuleViewModel == false)
                result = false;

            return result;
        }

        /// <summary>
        /// CanExecuteChanged, this event is attached to the system option to recheck the safety of
        /// a command if the tree changes
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // RequerySuggested fires on input and focus changes, not when code edits the tree, so
            // call CommandManager.InvalidateRequerySuggested after such edits. It holds handlers
            // only weakly, so the subscriber must keep its own reference.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Execute, this calls the MainWindowViewModel method to execute the command, passing an object
        /// passed to command, expecting a TreeViewItemViewModel
        /// </summary>
        /// <param name="parameter">object passed to command, expecting a TreeViewItemViewModel</param>
        public void Execute(object parameter)
        {
            // Nothing is rechecked here, and a parameter of another type reaches DeleteRule as
            // null.
            _vm.DeleteRule(parameter as TreeViewItemViewModel);
        }
    }

    /// <seealso cref="ICommand" />
    class RenameRuleCommand : ICommand
    {
        /// <summary>
        /// The vm
        /// </summary>
        private MainWindowViewModel _vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenameRuleCommand"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public RenameRuleCommand(MainWindowViewModel vm)
        {
            _vm = vm;
        }

        /// <summary>
        /// Returns true if this command can be executed; otherwise, false.
        /// </summary>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed, this object can be set to null.
        /// </param>
        public bool CanExecute(object parameter)
        {
            Boolean result = true;
            TreeViewItemViewModel node = parameter as TreeViewItemViewModel;

            // Same rule as in DeleteRuleCommand.
            if (_vm == null || _vm.SelectedFaxServiceMachine == null || node == null ||
                node.DataContext is RuleViewModel == false)
                result = false;

            return result;
        }


        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Same requery behaviour as in DeleteRuleCommand.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            _vm.RenameRule(parameter as TreeViewItemViewModel);
        }
    }

    /// <seealso cref="ICommand" />
    class MoveRuleUpCommand : ICommand
    {
        /// <summary>
        /// The vm
        /// </summary>
        private MainWindowViewModel _vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveRuleUpCommand"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public MoveRuleUpCommand(MainWindowViewModel vm)
        {
            _vm = vm;
        }

        /// <summary>
        /// Returns true if this command can be executed; otherwise, false.
        /// </summary>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed, this object can be set to null.
        /// </param>
        public bool CanExecute(object parameter)
        {
            Boolean result = true;
            TreeViewItemViewModel node = parameter as TreeViewItemViewModel;

            if (_vm == null || _vm.SelectedFaxServiceMachine == null || node == null ||
                node.DataContext is RuleViewModel == false)
            {
                result = false;
            }
            else
            {
                // Precondition: a rule node always has a Parent, and a node without one throws
                // NullReferenceException here.
                ObservableCollection<TreeViewItemViewModel> collection = node.Parent.Children;
                int index = collection.IndexOf(node);
                // Index 0 (the first rule) or -1 (not in its parent's list) disables moving up.
                // With three rules, only indexes 1 and 2 can move up.
                if (index <= 0)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            _vm.MoveRuleUp(parameter as TreeViewItemViewModel);
        }
    }

    /// <seealso cref="ICommand" />
    class MoveRuleDownCommand : ICommand
    {
        /// <summary>
        /// The vm
        /// </summary>
        private MainWindowViewModel _vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveRuleDownCommand"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public MoveRuleDownCommand(MainWindowViewModel vm)
        {
            _vm = vm;
        }

        /// <summary>
        /// Returns true if this command can be executed; otherwise, false.
        /// </summary>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed, this object can be set to null.
        /// </param>
        public bool CanExecute(object parameter)
        {
            Boolean result = true;
            TreeViewItemViewModel node = parameter as TreeViewItemViewModel;

            if (_vm == null || _vm.SelectedFaxServiceMachine == null || node == null ||
                node.DataContext is RuleViewModel == false)
            {
                result = false;
            }
            else
            {
                // Same Parent precondition as in MoveRuleUpCommand.
                ObservableCollection<TreeViewItemViewModel> collection = node.Parent.Children;
                int index = collection.IndexOf(node);
                // Count is one past the last index. With three rules, index 2 is last and
                // disabled, so only 0 and 1 can move down, and a single rule can move in neither
                // direction.
                int count = collection.Count;
                if (index >= count - 1)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            _vm.MoveRuleDown(parameter as TreeViewItemViewModel);
        }

    }

    /// <summary>
    /// CopyRuleCommand , derived from ICommand, implements a command to copy a rule
    /// in a FaxServiceMachine
    /// </summary>
    class CopyRuleCommand : ICommand
    {
        #region data

        /// <summary>
        /// _vm, this handle to our Main Window ModelView is required
        /// in order to respond to the command parameter, which is a rule node
        /// from the tree control on that ModelView
        /// </summary>
        private MainWindowViewModel _vm;

        #endregion // data

        #region constructor

        /// <summary>
        /// Default constructor, saves a handle to the main window ModelView
        /// </summary>
        /// <param name="vm">parent ModelView</param>
        public CopyRuleCommand(MainWindowViewModel vm)
            {
            // vm may be null, in which case CanExecute returns false.
            _vm = vm;
            }

        #endregion // constructor

        /// <summary>
        /// CanExecute, here is where we qualify the command to be sure it is safe to execute
        /// </summary>
        /// <param name="parameter">object passed to command, expecting a TreeViewItemViewModel</param>
		/// <returns>True if execution is allowed.</returns>
        public bool CanExecute(object parameter)
        {
            Boolean result = true;
            TreeViewItemViewModel node = parameter as TreeViewItemViewModel;

            // Execute depends on this check passing, because it dereferences the node and its
            // DataContext without testing them.
            if (_vm == null || _vm.SelectedFaxServiceMachine == null || node == null ||
                node.DataContext is RuleViewModel == false)
                result = false;

            return result;
        }

        /// <summary>
        /// CanExecuteChanged, this event is attached to the system option to recheck the safety of
        /// a command if the tree changes
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Execute, this calls the MainWindowViewModel method to execute the command, passing an object
        /// passed to command, expecting a TreeViewItemViewModel
        /// </summary>
        /// <param name="parameter">object passed to command, expecting a TreeViewItemViewModel</param>
        public void Execute(object parameter)
        {
            TreeViewItemViewModel node = parameter as TreeViewItemViewModel;
            // A non-node parameter or a DataContext that is not a RuleViewModel throws
            // NullReferenceException here.
            FaxRule rule = (node.DataContext as RuleViewModel).Rule;

            // Unlike the other commands, this one passes the FaxRule itself to the view model
            // rather than the tree node.
            _vm.CopyRule(rule);
        }
    }

    /// <summary>
    /// Base of the commands that call a view model method. Unless a command says otherwise, it can
    /// execute only while a machine is selected. CanExecuteChanged follows
    /// CommandManager.RequerySuggested, as in DeleteRuleCommand.
    /// </summary>
    abstract class ViewModelCommand : ICommand
    {
        protected MainWindowViewModel _vm;

        protected ViewModelCommand(MainWindowViewModel vm)
        {
            _vm = vm;
        }

        public virtual bool CanExecute(object parameter)
        {
            return _vm != null && _vm.SelectedFaxServiceMachine != null;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public abstract void Execute(object parameter);
    }

    /// <summary>
    /// Adds a rule to the selected machine.
    /// </summary>
    class AddRuleCommand : ViewModelCommand
    {
        public AddRuleCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.AddRule();
        }
    }

    /// <summary>
    /// Finds a rule of the selected machine and selects it.
    /// </summary>
    class FindRuleCommand : ViewModelCommand
    {
        public FindRuleCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.FindRule();
        }
    }

    /// <summary>
    /// Disconnects the selected machine, offering to save its changes.
    /// </summary>
    class DisconnectCommand : ViewModelCommand
    {
        public DisconnectCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.Disconnect();
        }
    }

    /// <summary>
    /// Pauses the selected machine's service, or runs it when it is not running.
    /// </summary>
    class PauseCommand : ViewModelCommand
    {
        public PauseCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.Pause();
        }
    }

    /// <summary>
    /// Saves the selected machine's configuration to its service.
    /// </summary>
    class SaveCommand : ViewModelCommand
    {
        public SaveCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.SaveConfiguration();
        }
    }

    /// <summary>
    /// Imports a configuration file into the selected machine.
    /// </summary>
    class ImportCommand : ViewModelCommand
    {
        public ImportCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.ImportConfiguration();
        }
    }

    /// <summary>
    /// Exports the selected machine's configuration to a file.
    /// </summary>
    class ExportCommand : ViewModelCommand
    {
        public ExportCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.ExportConfiguration();
        }
    }

    /// <summary>
    /// Discards the selected machine's unsaved changes.
    /// </summary>
    class DiscardCommand : ViewModelCommand
    {
        public DiscardCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.DiscardConfiguration();
        }
    }

    /// <summary>
    /// Reloads the selected machine's event log.
    /// </summary>
    class RefreshEventsCommand : ViewModelCommand
    {
        public RefreshEventsCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            _vm.RefreshEvents();
        }
    }

    /// <summary>
    /// Connects to the machine whose name is the parameter.
    /// </summary>
    class ConnectCommand : ViewModelCommand
    {
        public ConnectCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _vm != null && !string.IsNullOrWhiteSpace(parameter as string);
        }

        public override void Execute(object parameter)
        {
            _vm.Connect(parameter as string);
        }
    }

    /// <summary>
    /// Ends the application. Closing the main window runs the view model's Exit (mainWindow_Closing),
    /// so Exit is not called here as well: a second call fails in StopPolling.
    /// </summary>
    class ExitCommand : ViewModelCommand
    {
        public ExitCommand(MainWindowViewModel vm) : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _vm != null;
        }

        public override void Execute(object parameter)
        {
            System.Windows.Application.Current.Shutdown();
        }
    }
}

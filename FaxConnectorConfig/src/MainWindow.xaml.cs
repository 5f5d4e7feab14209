/*
 * Drives the main ribbon window: it ensures a single instance, builds MainWindowViewModel as
 * DataContext and keeps the window within the primary screen. Selecting a tree node pushes that
 * node's machine into the view model, and the event viewer node also loads entries and shows its
 * contextual ribbon tab. A static constructor finds a .chm help file once, and the Help command is
 * enabled only if one was found. Closing the window calls the view model's Exit.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Meldanix.Localization;
using Infragistics.Windows.Ribbon;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        private static string _helpFilePath = null;
        /// <summary>
        /// Set on every construction, including the one that then shuts down as a duplicate.
        /// </summary>
        private static MainWindow _mainWindowInstance = null;

        /// <summary>
        /// Constructs the MainWindow
        /// </summary>
        public MainWindow()
        {
            _mainWindowInstance = this;
            Process currentProc = Process.GetCurrentProcess();
            // The count includes this process, so a value above 1 means another copy with the same
            // process name is running; in that case InitializeComponent never runs.
            if (Process.GetProcessesByName(currentProc.ProcessName).Length > 1)
            {
                // if an existing version of this tool is running, just bail out
                Application.Current.Shutdown();
            }
            else
            {
                this.InitializeComponent();
                // Built here, on the UI thread with the dispatcher running, because the view model's
                // panels capture the UI SynchronizationContext when they are created.
                this.DataContext = new MainWindowViewModel();

                // if this were scaled, the height would be less because of DPI settings
                if (this.Height > SystemParameters.PrimaryScreenHeight)
                {
                    // The window is capped 80 units below the screen height and moved to the top
                    // so it fits when taller than the screen.
                    this.Height = SystemParameters.PrimaryScreenHeight - 80;
                    this.Top = 0;
                }

                if (this.Width > SystemParameters.PrimaryScreenWidth)
                    this.Width = SystemParameters.PrimaryScreenWidth;

                // Gives treeViewMenu the window's name scope, so names registered on the window
                // can be resolved from within it.
                NameScope.SetNameScope(treeViewMenu, NameScope.GetNameScope(this));
            }
        }

        static MainWindow()
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            // Only the first file returned is used when several .chm files are present.
            var files = System.IO.Directory.GetFiles(path, "*.chm");
            if (files.Length > 0)
            {
                _helpFilePath = files[0];
            }
        }

        private void connectButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var connectToMachine = new ConnectToMachine(this);
            // The dialog shares this window's view model, so a machine it connects to lands in the
            // same state the tree shows.
            connectToMachine.DataContext = DataContext;
            connectToMachine.Owner = Application.Current.MainWindow;
            connectToMachine.ShowDialog();
        }

        private void aboutBtn_Click(object sender, RoutedEventArgs e)
        {
            var dialogue = new AboutDialogue();
            dialogue.Owner = Application.Current.MainWindow;
            dialogue.ShowDialog();
        }

        private void Help_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is left at its default false when no help file was found, which disables
            // the Help command.
            if (!String.IsNullOrEmpty(_helpFilePath))
            {
                e.CanExecute = true;
            }
        }

        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Process.Start(_helpFilePath);
        }

        private void machineTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            TreeViewItemViewModel viewModel = e.NewValue as TreeViewItemViewModel;

            MainWindowViewModel mainWindowViewModel = this.DataContext as MainWindowViewModel;
            if (mainWindowViewModel != null)
            {
                FaxServiceMachine selected = null;
                if (viewModel != null)
                    selected = viewModel.Machine;
                // Clearing the selection sets the selected machine to null, as does a node with no
                // machine.
                mainWindowViewModel.SelectedFaxServiceMachine = selected;
            }

            // The event viewer node is recognised by its display name matching the control's
            // localized name; leaving it hides the contextual tab again.
            if ((viewModel != null) && viewModel.Name == EventViewerControl.ControlName)
            {
                (viewModel.Panel as EventViewerControl).LoadEventEntries();
                this.menuRibbon.ContextualTabGroups["EventViewerTools"].IsVisible = true;
                this.menuRibbon.SelectedTab = this.menuRibbon.ContextualTabGroups["EventViewerTools"].Tabs[0];
            }
            else
            {
                this.menuRibbon.ContextualTabGroups["EventViewerTools"].IsVisible = false;
            }
        }

        private void mainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (DataContext is MainWindowViewModel)
            {
                (DataContext as MainWindowViewModel).Exit();
            }
        }

        private void exit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Right click pre-event handler to cause every node to get selected when right clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void machineTree_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts at the element under the mouse and walks up the Parent chain to the nearest
            // element whose DataContext is a tree node view model, then selects that node.
            object item = Mouse.DirectlyOver;
            while (item != null)
            {
                var fe = item as FrameworkElement;
                if (fe != null)
                {
                    var vm = fe.DataContext;
                    if (vm is TreeViewItemViewModel)
                    {
                        (vm as TreeViewItemViewModel).IsSelected = true;
                        return;
                    }

                    item = (fe).Parent;
                }
                else
                {
                    // The walk stops at the first non-FrameworkElement, so nothing is selected in
                    // that case.
                    item = null;
                }
            }
        }
    }
}

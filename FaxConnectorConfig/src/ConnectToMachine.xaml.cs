using System.Windows;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Asks for a machine name and connects to it through the main window view model's
    /// ConnectCommand. The caller sets the view model as DataContext.
    /// </summary>
    public partial class ConnectToMachine : Window
    {
        public ConnectToMachine(MainWindow owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel viewModel = this.DataContext as MainWindowViewModel;
            // A blank name keeps the dialog open.
            if (viewModel != null && viewModel.ConnectCommand.CanExecute(machineNameBox.Text))
            {
                viewModel.ConnectCommand.Execute(machineNameBox.Text);
                this.DialogResult = true;
            }
        }
    }
}

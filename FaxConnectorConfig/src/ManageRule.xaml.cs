using Infragistics.Windows.Ribbon;
using System.Windows;

namespace FaxConnectorConfig
{
  /// <summary>
  /// Interaction logic for ManageRule.xaml
  /// </summary>
  public partial class ManageRule : XamRibbonWindow
  {
    public ManageRule(Window owner)
    {
      InitializeComponent();
      Owner = owner;
      ruleNametxt.Focus();
      // Make "OK" the default--this specifies behavior when the user hits ENTER on the form and they do not have focus on another button.
      okButton.IsDefault = true;
    }

    private void cancelButton_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    private void okButton_Click(object sender, RoutedEventArgs e)
    {
      // An empty name leaves DialogResult unset, so the window still closes but ShowDialog reports
      // false, as Cancel does.
      if (!string.IsNullOrEmpty(RuleName))
      {
        DialogResult = true;
      }

      this.Close();
    }

    /// <summary>
    /// Reads and writes the text box directly; no separate field holds the name.
    /// </summary>
    public string RuleName
    {
      get
      {
        return ruleNametxt.Text;
      }
      set
      {
        ruleNametxt.Text = value;
        // select the existing name so it can easily be replaced
        ruleNametxt.SelectAll();
      }
    }
  }
}

/*
 * A dialog for creating or editing one rule condition, made of a fax property, an operator and a
 * list of compare values. The parameterless constructor starts from a fresh condition with an
 * empty value list and one blank row. The other constructor edits the existing condition object
 * that it is given. Rows live in DataItems while the dialog is open. They are copied into
 * CompareValues only by Save and Close, which also marks the configuration dirty. Closing any
 * other way leaves the condition's operator, property and value list as they were.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static Meldanix.Integrations.Fax.FaxRule;

namespace FaxConnectorConfig
{
  /// <summary>
  /// Interaction logic for RuleConditionSetting.xaml
  /// </summary>
  public partial class RuleConditionSetting : Window
  {
    /// <summary>
    /// Holds the rows shown for editing. For an existing condition these are the condition's own
    /// CompareValue instances, not copies.
    /// </summary>
    private ObservableCollection<RuleCondition.CompareValue> dataItems;
    private RuleCondition _ruleCondition = null;

    public RuleConditionSetting()
    {
      _ruleCondition = new RuleCondition();
      _ruleCondition.CompareValues = new List<RuleCondition.CompareValue>();
      dataItems = new ObservableCollection<RuleCondition.CompareValue>();
      // The single blank row gives a new condition a place to type its first value.
      dataItems.Add(new RuleCondition.CompareValue());
      InitializeComponent();
      // The fax properties come from the DataContext, which the caller sets after construction,
      // so the property is selected once the window is loaded.
      Loaded += delegate { lstFaxproperty.SelectedIndex = 0; };
      lstConditionType.SelectedIndex = 0;
    }

    public RuleConditionSetting(RuleCondition editRuleCondition)
    {
      _ruleCondition = editRuleCondition;
      dataItems = new ObservableCollection<RuleCondition.CompareValue>();
      foreach (RuleCondition.CompareValue value in _ruleCondition.CompareValues)
      {
        dataItems.Add(value);
      }
      InitializeComponent();
      Loaded += delegate { lstFaxproperty.SelectedItem = editRuleCondition.RightFaxProperty; };
      lstConditionType.SelectedItem = editRuleCondition.Operator.ToString();
    }

    public RuleCondition RuleCondition
    {
      get
      {
        return _ruleCondition;
      }
    }

    public ObservableCollection<RuleCondition.CompareValue> DataItems
    {
      get
      {
        return dataItems;
      }
    }

    private void btnAddNew_Click(object sender, RoutedEventArgs e)
    {
      RuleCondition.CompareValue newValue = new RuleCondition.CompareValue();
      newValue.Value = "";
      dataItems.Add(newValue);
    }


    private void btnRemove_Click(object sender, RoutedEventArgs e)
    {
      FrameworkElement f = sender as FrameworkElement;
      RuleCondition.CompareValue item = f.DataContext as RuleCondition.CompareValue;
      if (dataItems.Contains(item))
      {
        dataItems.Remove(item);
      }
    }

    private void btnSaveClose_Click(object sender, RoutedEventArgs e)
    {
      // Both lists need a selection here because their items are read through ToString. The
      // operator text is parsed back into RuleOperator by name, which mirrors how the edit
      // constructor selects it with Operator.ToString().
      _ruleCondition.Operator = (RuleCondition.RuleOperator)Enum.Parse(typeof(RuleCondition.RuleOperator), lstConditionType.SelectedItem.ToString());
      _ruleCondition.RightFaxProperty = lstFaxproperty.SelectedItem.ToString();
      List<RuleCondition.CompareValue> compareValues = new List<RuleCondition.CompareValue>();

      foreach (var item in dataItems)
      {
        compareValues.Add(item);
      }
      _ruleCondition.CompareValues = compareValues;

      (this.DataContext as RuleViewModel).Machine.IsConfigurationDirty = true;

      this.Close();
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }
  }
}

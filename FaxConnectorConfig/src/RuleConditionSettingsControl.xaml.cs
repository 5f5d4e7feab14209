/*
 * Lists the conditions of the current rule and lets the user add, edit and delete them. The rule
 * comes from a RuleViewModel DataContext. WhereConditions is a display list of wrappers rebuilt
 * from rule.Conditions after each change, so a wrapper's position matches its condition's index,
 * and both delete and edit rely on that. Add and edit open a RuleConditionSetting dialog modally
 * and apply its result in the dialog's Closing handler. That handler drops blank compare values
 * and any condition left with none.
 */
using Meldanix.Integrations.Fax;
using static Meldanix.Integrations.Fax.FaxRule;
using Meldanix.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FaxConnectorConfig
{
  /// <summary>
  /// Interaction logic for RuleConditionSettingsControl.xaml
  /// </summary>
  public partial class RuleConditionSettingsControl : UserControl
  {
    private ObservableCollection<RuleConditionWrapper> _ruleConditionsWrapperList = null;
    /// <summary>
    /// Position of the condition being edited. btnEdit_Click sets it before the dialog opens, and
    /// editSetting_Closing reads it when the dialog closes.
    /// </summary>
    private int _editIndex = 0;
    public RuleConditionSettingsControl()
    {
      _ruleConditionsWrapperList = new ObservableCollection<RuleConditionWrapper>();
      InitializeComponent();
      this.DataContextChanged += RuleConditionSettingsControl_DataContextChanged;
    }

    private void RuleConditionSettingsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      RebuildWhereConditions();
    }

    public List<RuleCondition> RuleConditions
    {
      get
      {
        // Returns null when the view model has no rule.
        List<RuleCondition> conditions = null;
        FaxRule rule = (this.DataContext as RuleViewModel).Rule;
        if (rule != null)
        {
          conditions = rule.Conditions;
        }
        return conditions;
      }
    }

    public ObservableCollection<RuleConditionWrapper> WhereConditions
    {
      get
      {
        return _ruleConditionsWrapperList;
      }
    }

    private void RebuildWhereConditions()
    {
      _ruleConditionsWrapperList.Clear();

      if (this.DataContext is RuleViewModel)
      {
        FaxRule rule = (this.DataContext as RuleViewModel).Rule;
        if (rule != null)
        {
          // Only the first condition is shown without the AND prefix; every later one is joined to
          // it with AND.
          bool isAndClause = false;
          foreach (RuleCondition condition in rule.Conditions)
          {
            _ruleConditionsWrapperList.Add(new RuleConditionWrapper(condition, isAndClause));
            isAndClause = true;
          }
        }
      }
    }

    private void newCondition_Click(object sender, RoutedEventArgs e)
    {
      RuleConditionSetting setting = new RuleConditionSetting();
      setting.DataContext = this.DataContext;
      setting.Closing += setting_Closing;
      setting.Owner = Application.Current.MainWindow;
      setting.ShowDialog();
    }

    /// <summary>
    /// Runs whenever a new-condition dialog closes, including through its Close button. A condition
    /// that was never saved still has its empty value list, so it is not added.
    /// </summary>
    void setting_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      RuleConditionSetting s = sender as RuleConditionSetting;
      RuleCondition con = s.RuleCondition;
      cleanRuleCondition(con);
      if (con.CompareValues.Count > 0)
      {
        RuleConditions.Add(con);
      }
      RebuildWhereConditions();
    }

    private void cleanRuleCondition(RuleCondition ruleCondition)
    {
      // Blank values are gathered first and removed in a second loop, because removing from a List
      // while enumerating it with foreach throws InvalidOperationException.
      List<RuleCondition.CompareValue> deleteList = new List<RuleCondition.CompareValue>();
      foreach (RuleCondition.CompareValue val in ruleCondition.CompareValues)
      {
        if (String.IsNullOrWhiteSpace(val.Value))
        {
          deleteList.Add(val);
        }
      }
      foreach (RuleCondition.CompareValue del in deleteList)
      {
        ruleCondition.CompareValues.Remove(del);
      }
    }

    private void btnDelete_Click(object sender, RoutedEventArgs e)
    {
      FrameworkElement f = sender as FrameworkElement;
      RuleConditionWrapper item = f.DataContext as RuleConditionWrapper;
      if (_ruleConditionsWrapperList.Contains(item))
      {
        // The wrapper's index is used directly as the index into the rule's conditions. This
        // relies on the rebuild keeping both lists in the same order.
        int index = _ruleConditionsWrapperList.IndexOf(item);
        RuleConditions.RemoveAt(index);
        RebuildWhereConditions();
        (this.DataContext as RuleViewModel).Machine.IsConfigurationDirty = true;
      }
    }

    private void btnEdit_Click(object sender, RoutedEventArgs e)
    {
      FrameworkElement f = sender as FrameworkElement;
      RuleConditionWrapper item = f.DataContext as RuleConditionWrapper;
      if (_ruleConditionsWrapperList.Contains(item))
      {
        _editIndex = _ruleConditionsWrapperList.IndexOf(item);
      }

      RuleCondition con = item.RuleCondition;

      RuleConditionSetting setting = new RuleConditionSetting(con);
      setting.DataContext = this.DataContext;
      setting.Closing += editSetting_Closing;
      setting.Owner = Application.Current.MainWindow;
      setting.ShowDialog();
    }

    /// <summary>
    /// The edited condition is the same object already in the list, so assigning it back at
    /// _editIndex keeps it in place. If cleaning left it no values, it is removed from the rule
    /// instead.
    /// </summary>
    private void editSetting_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      RuleConditionSetting s = sender as RuleConditionSetting;
      RuleCondition con = s.RuleCondition;
      cleanRuleCondition(con);
      if (con.CompareValues.Count > 0)
      {
        RuleConditions[_editIndex] = con;
      }
      else
        RuleConditions.RemoveAt(_editIndex);

      RebuildWhereConditions();
    }
    
    public class RuleConditionWrapper
    {
      public RuleConditionWrapper(RuleCondition condition, bool andClause)
      {
        this.RuleCondition = condition;
        this.isAndClause = andClause;
      }

      public bool isAndClause { get; set; }
      public RuleCondition RuleCondition { get; set; }

      /// <summary>
      /// Builds the display text from the localized AND, WHERE and OR strings. For example, a
      /// second condition with values 10, blank and 20 gives "AND WHERE &lt;property&gt;
      /// &lt;operator&gt; 10 OR 20". Empty values are skipped. If none remain, the WHERE part is
      /// left out, which leaves only the AND prefix or an empty string.
      /// </summary>
      public override string ToString()
      {
        string condition = String.Empty;

        if (isAndClause)
        {
          condition += Strings.GetString("STR_RF_AND") + " ";
        }

        string startOfOrClause = Strings.GetString("STR_RF_WHERE") + " " + this.RuleCondition.RightFaxProperty + " " + this.RuleCondition.Operator + " ";
        if (this.RuleCondition.CompareValues != null)
        {
          string orClause = "";
          foreach (RuleCondition.CompareValue value in this.RuleCondition.CompareValues)
          {
            if (!String.IsNullOrEmpty(value.Value))
            {
              orClause += (value.Value + " " + Strings.GetString("STR_RF_OR") + " ");
            }
          }
          if (!String.IsNullOrEmpty(orClause))
          {
            // Drops the trailing separator, the localized OR text with a space on each side; for
            // example, "10 OR 20 OR " becomes "10 OR 20".
            orClause = orClause.Substring(0, orClause.Length - Strings.GetString("STR_RF_OR").Length - 2);
            orClause = startOfOrClause + orClause;
          }
          condition += orClause;
        }
        return condition;
      }
    }
  }
}

using Meldanix.Integrations.Fax;
using Meldanix.Localization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using static Meldanix.Integrations.Fax.FaxRule.ArchivalSettings;

namespace FaxConnectorConfig
{
  /// <summary>
  /// Interaction logic for KeywordMappingEditor.xaml
  /// </summary>
  public partial class KeywordMappingEditor : Window
  {
    public static readonly DependencyProperty MapProperty =
        DependencyProperty.Register("Map", typeof(KeywordMapping), typeof(KeywordMappingEditor), new UIPropertyMetadata(null));
    public static readonly DependencyProperty KeywordTypeGroupsProperty =
        DependencyProperty.Register("KeywordTypeGroups", typeof(Dictionary<long, OnBaseServerKeywordRecord>), typeof(KeywordMappingEditor), new UIPropertyMetadata());

    public KeywordMappingEditor(KeywordMapping mapping, long docTypeId, object dataContext)
    {
      // The data context is assigned before InitializeComponent so the XAML bindings resolve
      // against it as soon as the elements are created.
      DataContext = dataContext;
      InitializeComponent();
      Map = mapping;
      // The data context must be a RuleViewModel, or this cast yields null and the call throws.
      // Setting the groups fills KeywordTypeCombo through its binding, and the default-selection
      // check below depends on that.
      KeywordTypeGroups = (this.DataContext as RuleViewModel).Machine.GetKeywordRecordMapForDocumentType(docTypeId);
      // The mapping's current values are shown; a new mapping starts as a fax property. The
      // record ID is the group's key in the map.
      Static.IsChecked = mapping.Type == KeywordMapping.PropertyType.Static;
      Dynamic.IsChecked = !Static.IsChecked;
      if (Static.IsChecked == true)
        StaticText.Text = mapping.FaxProperty;
      else
        FaxPropCombo.SelectedItem = mapping.FaxProperty;
      KeywordTypeCombo.SelectedValue = mapping.RecordID;
      // If no group is selected, select the first one by default
      if (KeywordTypeCombo.SelectedIndex == -1 && KeywordTypeCombo.Items.Count > 0)
      {
        KeywordTypeCombo.SelectedIndex = 0;
      }
      KeywordCombo.SelectedValue = mapping.ID;
    }

    public KeywordMapping Map
    {
      get { return (KeywordMapping)GetValue(MapProperty); }
      set { SetValue(MapProperty, value); }
    }

    public Dictionary<long, OnBaseServerKeywordRecord> KeywordTypeGroups
    {
      get { return (Dictionary<long, OnBaseServerKeywordRecord>)GetValue(KeywordTypeGroupsProperty); }
      set { SetValue(KeywordTypeGroupsProperty, value); }
    }

    /// <summary>
    /// Writes the choices back to the mapping. A static mapping keeps its text in FaxProperty.
    /// </summary>
    private void OkClick(object sender, RoutedEventArgs e)
    {
      if (KeywordCombo.SelectedValue == null)
      {
        MessageBox.Show(this, Strings.GetString("STR_RF_INVALID_KEYWORD_MAPPING"));
        return;
      }
      Map.Type = Static.IsChecked == true ? KeywordMapping.PropertyType.Static : KeywordMapping.PropertyType.FaxProperty;
      Map.FaxProperty = Static.IsChecked == true ? StaticText.Text : FaxPropCombo.SelectedItem as string;
      Map.RecordID = (long)KeywordTypeCombo.SelectedValue;
      Map.ID = (long)KeywordCombo.SelectedValue;
      this.DialogResult = true;
      this.Close();
    }
  }
}

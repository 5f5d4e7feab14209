/*
 * Shows the keyword mappings of the rule in its DataContext and lets the user add, edit or remove
 * them through a modal KeywordMappingEditor. The list box is bound straight to the rule's
 * KeywordMappings list, so every change lands in that list in place. changed() then marks the
 * machine's configuration dirty and refreshes the list box by hand.
 */
using System.Windows;
using System.Windows.Controls;
using Meldanix.Integrations.Fax;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Lists a rule's keyword mappings and adds, edits and removes them through
    /// KeywordMappingEditor. The DataContext is the rule's RuleViewModel.
    /// </summary>
    public partial class KeywordMappingControl : UserControl
    {
        public KeywordMappingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null whenever the DataContext is not a RuleViewModel, which is why the add handler
        /// checks it before touching the rule.
        /// </summary>
        private RuleViewModel Rule
        {
            get { return this.DataContext as RuleViewModel; }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A plain list raises no change events, so the items shown only follow adds and
            // removes through the Items.Refresh call in changed().
            mappingListBox.ItemsSource = Rule == null ? null : Rule.Rule.ArchivalInfo.KeywordMappings;
        }

        /// <summary>
        /// Opens the editor on the mapping for the rule's archive document type; true when it
        /// closes with OK.
        /// </summary>
        private bool edit(FaxRule.ArchivalSettings.KeywordMapping mapping)
        {
            KeywordMappingEditor editor = new KeywordMappingEditor(mapping, Rule.ArchivalDocTypeID, Rule);
            // Owning the dialog by this control's window keeps it above that window while it is
            // open.
            editor.Owner = Window.GetWindow(this);
            return editor.ShowDialog() == true;
        }

        private void changed()
        {
            Rule.Machine.IsConfigurationDirty = true;
            mappingListBox.Items.Refresh();
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            if (Rule != null)
            {
                // The new mapping joins the list only when the editor closes with OK; on cancel it
                // is dropped.
                FaxRule.ArchivalSettings.KeywordMapping mapping = new FaxRule.ArchivalSettings.KeywordMapping();
                if (edit(mapping))
                {
                    Rule.Rule.ArchivalInfo.KeywordMappings.Add(mapping);
                    changed();
                }
            }
        }

        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            FaxRule.ArchivalSettings.KeywordMapping mapping = mappingListBox.SelectedItem as FaxRule.ArchivalSettings.KeywordMapping;
            if (mapping != null && edit(mapping))
            {
                changed();
            }
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            FaxRule.ArchivalSettings.KeywordMapping mapping = mappingListBox.SelectedItem as FaxRule.ArchivalSettings.KeywordMapping;
            if (mapping != null)
            {
                Rule.Rule.ArchivalInfo.KeywordMappings.Remove(mapping);
                changed();
            }
        }
    }
}

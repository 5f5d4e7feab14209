using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Meldanix.Localization;

namespace FaxConnectorConfig
{
    /// <summary>
    /// Edits the fax statuses a rule archives (FaxRule.FaxStatusesToArchive). The DataContext is
    /// the rule's RuleViewModel.
    /// </summary>
    public partial class AllowedFaxStatusControl : UserControl
    {
        /// <summary>
        /// The statuses, numbered by their place in this list: a fax's way through the server,
        /// then the other states. 6, Done OK, is the status a new rule archives.
        /// </summary>
        private static readonly string[] _statusKeys =
        {
            "UNBORN", "NEEDSFCS", "NEEDSCONVERSION", "NEEDSTOBESENT", "INCONVERSION", "INSEND", "DONEOK",
            "DONEERROR", "DUPLICATE", "ERROR", "HELDFORPREVIEW", "INAPPROVAL", "INOCR", "INPRINT",
            "INSCHEDULE", "INVALIDATION", "MANUALFCS", "NEEDSATTACHMENT", "NEEDSATTENTION",
            "QUEUEDFOROCR", "QUEUEDFORPRINTING"
        };

        private readonly List<FaxStatus> _statuses =
            _statusKeys.Select((key, id) => new FaxStatus(id, Strings.GetString("STR_RF_FS_" + key))).ToList();

        public AllowedFaxStatusControl()
        {
            InitializeComponent();
            statusComboBox.ItemsSource = _statuses;
        }

        private RuleViewModel Rule
        {
            get { return this.DataContext as RuleViewModel; }
        }

        /// <summary>
        /// Lists the rule's statuses in the rule's order; a number with no name shows as the number.
        /// </summary>
        private void show()
        {
            allowedListBox.ItemsSource = Rule == null ? null : Rule.Rule.FaxStatusesToArchive
                .Select(id => _statuses.FirstOrDefault(status => status.Id == id) ?? new FaxStatus(id, id.ToString()))
                .ToList();
        }

        private void changed()
        {
            Rule.Machine.IsConfigurationDirty = true;
            show();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            show();
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            FaxStatus status = statusComboBox.SelectedItem as FaxStatus;
            if (Rule != null && status != null && !Rule.Rule.FaxStatusesToArchive.Contains(status.Id))
            {
                Rule.Rule.FaxStatusesToArchive.Add(status.Id);
                changed();
            }
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            if (Rule != null && allowedListBox.SelectedItems.Count > 0)
            {
                foreach (FaxStatus status in allowedListBox.SelectedItems)
                {
                    Rule.Rule.FaxStatusesToArchive.Remove(status.Id);
                }
                changed();
            }
        }

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            if (Rule != null)
            {
                Rule.Rule.FaxStatusesToArchive.Clear();
                changed();
            }
        }
    }
}

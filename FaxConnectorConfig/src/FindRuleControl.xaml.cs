using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;
using Meldanix.Integrations.Fax;
using Meldanix.Localization;
namespace FaxConnectorConfig
{
    /// <seealso cref="Window" />
    /// <seealso cref="Window" />
    public partial class FindRuleControl : Window
    {
        public FindRuleControl()
        {
            InitializeComponent();

            // Customizer is static, so these strings apply to every Infragistics grid in the
            // process. UserSearchControl sets the same three keys to the same text.
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("SR_FilterDropDownItem_Custom", Strings.GetString("STR_RF_USERMAP_CUSTOM"));
            Infragistics.Windows.Resources.Customizer.SetCustomizedString("SpecialFilterOperand_Blanks_DisplayContent", Strings.GetString("STR_RF_USERMAP_BLANKS"));
            Infragistics.Windows.Resources.Customizer.SetCustomizedString("SpecialFilterOperand_NonBlanks_DisplayContent", Strings.GetString("STR_RF_USERMAP_NONBLANKS"));
        }

        /// <summary>
        /// Occurs when [ok click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only valid for a window opened with ShowDialog, and throws
            // otherwise.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Gets or sets the selected rule.
        /// </summary>
        /// <value>The selected rule.</value>
        public FaxRule SelectedRule { get; set; }

        /// <summary>
        /// Handles the MouseDoubleClick event of the RulesGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void rulesGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click inside a record's cell area confirms the dialog. Double clicks
            // elsewhere in the grid do nothing.
            if (IsXamGridItem(e.OriginalSource as DependencyObject))
            {
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Determines whether [is XAM grid item] [the specified source].
        /// </summary>
        /// <param name="source">The source.</param>
        public static bool IsXamGridItem(DependencyObject source)
        {
            if (source == null)
            {
                return false;
            }

            // A source that is not a UIElement, such as a text element inside a cell, becomes null
            // here and counts as no hit.
            if (IsVisualParentOfType<DataRecordCellArea, XamDataGrid>(source as UIElement))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is visual parent of type] [the specified visual].
        /// </summary>
        /// <typeparam name="visualType">The type of the visual type.</typeparam>
        /// <typeparam name="rootType">The type of the root type.</typeparam>
        /// <param name="visual">The visual.</param>
        public static bool IsVisualParentOfType<visualType, rootType>(UIElement visual)
        {
            if (visual == null)
            {
                return false;
            }

            // The walk starts at the parent, so the source itself is never tested. It also ends at
            // the first ancestor that is not a UIElement.
            UIElement parent = VisualTreeHelper.GetParent(visual) as UIElement;
            while (parent != null)
            {
                if (parent is visualType)
                {
                    return true;
                }

                // The walk stops at the first grid, so a cell area belonging to an outer grid
                // cannot match.
                if (parent is rootType)
                {
                    return false;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return false;
        }
    }
}

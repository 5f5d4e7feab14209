/*
 * Multi-value converter that shows a control for every item of a condition's compare-value list
 * except the first. Convert gets the item and its owning collection. It returns Collapsed only
 * when the item sits at index 0 or the second input is not such a collection. ConvertBack is
 * unsupported, so the binding must be one-way.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


using Meldanix.Integrations.Fax;

#endregion

namespace FaxConnectorConfig
{
    public class CountToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            // Only a null array is guarded, so the array must hold at least two entries.
            if (values != null)
            {
                //We expect our values array to have two elements, one which is a RuleCondition.CompareValue and one which
                // is a collection of the same objects.
                FaxRule.RuleCondition.CompareValue compareValueInstance = values[0] as FaxRule.RuleCondition.CompareValue;
                ObservableCollection<FaxRule.RuleCondition.CompareValue> collection = values[1] as ObservableCollection<FaxRule.RuleCondition.CompareValue>;
                if (collection != null)
                {
                    // IndexOf returns -1 for an item missing from the collection, and that also
                    // counts as Visible. For [a, b, c], a is Collapsed while b and c are Visible.
                    if (collection.IndexOf(compareValueInstance) != 0)
                    {
                        visibility = Visibility.Visible;
                    }
                }
            }
            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Pairs a text value with a flag. Convert shows the text only while values[1] is true and
 * otherwise returns an empty string. ConvertBack splits edited text back into the text and a flag
 * that is true only when the text is non-empty.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

using Meldanix.Integrations.Fax;

#endregion

namespace FaxConnectorConfig
{
    class IsNotBlankConverter : IMultiValueConverter
    {
        #region Implementation Of IMultiValueConverter
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool flag counts as false.
            if ((values[1] as bool?).GetValueOrDefault())
                return values[0];
            else
                return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            string sourceString = value as string;
            return new object[] { sourceString, !string.IsNullOrEmpty(sourceString) };
        }
        #endregion
    }
}

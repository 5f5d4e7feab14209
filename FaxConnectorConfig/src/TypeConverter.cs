/*
 * Converts a keyword mapping's property type to and from a radio button's checked state, with the
 * converter parameter naming the button as Static or Dynamic. Convert checks the button whose name
 * matches the type. ConvertBack turns a button's checked state back into a type. Parameter
 * matching is ordinal and therefore case-sensitive.
 */
#region Using Directives

using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

using Meldanix.Integrations.Fax;

#endregion

namespace FaxConnectorConfig
{
    class TypeConverter : IValueConverter
    {
        #region Implementation Of IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string accessType = parameter as string;
            FaxRule.ArchivalSettings.KeywordMapping.PropertyType? mappingType = value as FaxRule.ArchivalSettings.KeywordMapping.PropertyType?;
            // A non-string parameter or a value that isn't a PropertyType returns null. Any other
            // parameter text returns false.
            if (accessType != null && mappingType.HasValue)
            {
                // Dynamic stands for the FaxProperty type. For example, a FaxProperty value with
                // parameter Dynamic gives true and with parameter Static gives false.
                if ((accessType.Equals("Static", StringComparison.Ordinal) && mappingType.Value == FaxRule.ArchivalSettings.KeywordMapping.PropertyType.Static) ||
                    (accessType.Equals("Dynamic", StringComparison.Ordinal) && mappingType.Value == FaxRule.ArchivalSettings.KeywordMapping.PropertyType.FaxProperty))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? isSelected = value as bool?;
            string accessType = parameter as string;
            if (!string.IsNullOrEmpty(accessType) && isSelected.HasValue)
            {
                // Checking a button yields its own type, and clearing it yields the other type, so
                // unchecking Dynamic returns Static. A parameter other than Static or Dynamic, an
                // empty parameter, or a non-bool value returns null.
                if (isSelected.Value)
                {
                    if (accessType.Equals("Static", StringComparison.Ordinal))
                    {
                        return FaxRule.ArchivalSettings.KeywordMapping.PropertyType.Static;
                    }
                    else if (accessType.Equals("Dynamic", StringComparison.Ordinal))
                    {
                        return FaxRule.ArchivalSettings.KeywordMapping.PropertyType.FaxProperty;
                    }
                }
                else
                {
                    if (accessType.Equals("Static", StringComparison.Ordinal))
                    {
                        return FaxRule.ArchivalSettings.KeywordMapping.PropertyType.FaxProperty;
                    }
                    else if (accessType.Equals("Dynamic", StringComparison.Ordinal))
                    {
                        return FaxRule.ArchivalSettings.KeywordMapping.PropertyType.Static;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}

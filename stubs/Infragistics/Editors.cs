// Compile-time stand-in for the editors of the Infragistics WPF suite (XAML namespace
// http://infragistics.com/Editors), which NuGet does not serve: the value editor base classes with
// their format provider, the date/time editor, and the editors' string customizer. The editors
// are text boxes whose value is their parsed text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/Editors", "Infragistics.Windows.Editors")]

namespace Infragistics.Windows.Editors
{
    public class ValueEditor : TextBox
    {
        public static readonly DependencyProperty FormatProviderProperty =
            DependencyProperty.Register("FormatProvider", typeof(IFormatProvider), typeof(ValueEditor));
    }

    public class TextEditorBase : ValueEditor
    {
    }

    public class XamDateTimeEditor : TextEditorBase
    {
        /// <summary>
        /// The date and time typed in, read with the format provider; null when the text is no date.
        /// </summary>
        public object Value
        {
            get
            {
                DateTime value;
                IFormatProvider format = (IFormatProvider)this.GetValue(FormatProviderProperty) ?? CultureInfo.CurrentCulture;
                if (DateTime.TryParse(this.Text, format, DateTimeStyles.None, out value))
                {
                    return value;
                }
                return null;
            }
        }
    }
}

namespace Infragistics.Windows.Editors.Resources
{
    public static class Customizer
    {
        private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public static void SetCustomizedString(string name, string value)
        {
            _strings[name] = value;
        }
    }
}

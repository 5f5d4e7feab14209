// Run-time stand-in for the editors of the Infragistics WPF suite (XAML namespace
// http://infragistics.com/Editors), which NuGet does not serve: the value editor base classes with
// their format provider, the date/time editor, and the editors' string customizer. The editors
// are text boxes whose value is their parsed text and whose text shows a value set.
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
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(XamDateTimeEditor),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((XamDateTimeEditor)d).show()));

        /// <summary>
        /// The date and time typed in, read with the format provider; null when the text is no date.
        /// Setting it shows it as text.
        /// </summary>
        public object Value
        {
            get { return this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            this.Value = this.parse();
        }

        private IFormatProvider format
        {
            get { return (IFormatProvider)this.GetValue(FormatProviderProperty) ?? CultureInfo.CurrentCulture; }
        }

        private object parse()
        {
            DateTime value;
            if (DateTime.TryParse(this.Text, this.format, DateTimeStyles.None, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Text that already reads as the value is kept, so typing is not overwritten.
        /// </summary>
        private void show()
        {
            if (!object.Equals(this.parse(), this.Value))
            {
                this.Text = this.Value == null ? string.Empty : ((DateTime)this.Value).ToString(this.format);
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

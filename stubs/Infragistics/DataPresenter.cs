// Run-time stand-in for the data presenter of the Infragistics WPF suite (XAML namespace
// http://infragistics.com/DataPresenter), which NuGet does not serve: the presenter and data grid
// with their field layouts and settings, records, the record cell area, and the string
// customizers. The presenter is a list view over its data source: each field of the first field
// layout, or without one each public property of the items, becomes a column, each item a record
// whose row is a DataRecordCellArea.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]

namespace Infragistics.Windows.DataPresenter
{
    public class XamDataPresenter : ListView
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(XamDataPresenter),
                new FrameworkPropertyMetadata(null, (d, e) => ((XamDataPresenter)d).show((IEnumerable)e.NewValue)));

        public static readonly DependencyProperty ActiveRecordProperty =
            DependencyProperty.Register("ActiveRecord", typeof(Record), typeof(XamDataPresenter));

        private readonly ObservableCollection<FieldLayout> _fieldLayouts = new ObservableCollection<FieldLayout>();
        private FieldLayoutSettings _fieldLayoutSettings;

        public IEnumerable DataSource
        {
            get { return (IEnumerable)this.GetValue(DataSourceProperty); }
            set { this.SetValue(DataSourceProperty, value); }
        }

        public Record ActiveRecord
        {
            get { return (Record)this.GetValue(ActiveRecordProperty); }
        }

        public ObservableCollection<FieldLayout> FieldLayouts
        {
            get { return this._fieldLayouts; }
        }

        public FieldLayoutSettings FieldLayoutSettings
        {
            get
            {
                return this._fieldLayoutSettings;
            }
            set
            {
                this._fieldLayoutSettings = value;
                this.SelectionMode = value.SelectionTypeRecord;
            }
        }

        public FieldSettings FieldSettings { get; set; }

        /// <summary>
        /// The selected records, in the order they were selected.
        /// </summary>
        public new SelectedRecords SelectedItems
        {
            get { return new SelectedRecords(base.SelectedItems.Cast<object>().Select(item => (Record)new DataRecord(item)).ToList()); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataRecordCellArea();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            this.SetValue(ActiveRecordProperty, this.SelectedItem == null ? null : new DataRecord(this.SelectedItem));
        }

        private void show(IEnumerable source)
        {
            FieldLayout layout = this._fieldLayouts.FirstOrDefault();
            if ((layout == null || layout.Fields.Count == 0) && source != null && source.Cast<object>().Any())
            {
                // Without fields, each public property of the items becomes one.
                layout = new FieldLayout();
                foreach (PropertyInfo property in source.Cast<object>().First().GetType().GetProperties())
                {
                    layout.Fields.Add(new Field { Name = property.Name });
                }
            }
            if (layout != null && layout.Fields.Count > 0)
            {
                GridView view = new GridView();
                foreach (Field field in layout.Fields)
                {
                    view.Columns.Add(new GridViewColumn { Header = field.Label ?? field.Name, DisplayMemberBinding = new Binding(field.Name) });
                }
                this.View = view;
            }
            this.ItemsSource = source;
        }
    }

    public class XamDataGrid : XamDataPresenter
    {
    }

    public class SelectedRecords
    {
        public SelectedRecords(List<Record> records)
        {
            this.Records = records;
        }

        public List<Record> Records { get; private set; }
    }

    public class Record
    {
    }

    public class DataRecord : Record
    {
        public DataRecord(object dataItem)
        {
            this.DataItem = dataItem;
        }

        public object DataItem { get; private set; }
    }

    /// <summary>
    /// The row that shows one record.
    /// </summary>
    public class DataRecordCellArea : ListViewItem
    {
    }

    [ContentProperty("Fields")]
    public class FieldLayout
    {
        private readonly ObservableCollection<Field> _fields = new ObservableCollection<Field>();

        public ObservableCollection<Field> Fields
        {
            get { return this._fields; }
        }
    }

    public class Field
    {
        public string Name { get; set; }

        public string Label { get; set; }
    }

    public class FieldLayoutSettings
    {
        /// <summary>
        /// This stub never reads the flag: it builds columns from the items' public properties
        /// whenever its first layout has no fields. In Infragistics, fields are generated only when
        /// the flag is true.
        /// </summary>
        public bool AutoGenerateFields { get; set; }

        public SelectionMode SelectionTypeRecord { get; set; }
    }

    public class FieldSettings
    {
        /// <summary>
        /// This stub ignores the setting, and its cells are plain text that can never be edited. In
        /// Infragistics the setting decides whether cells can be edited.
        /// </summary>
        public bool AllowEdit { get; set; }
    }
}

namespace Infragistics.Windows.DataPresenter.Resources
{
    public static class Customizer
    {
        private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        /// <summary>
        /// This stub only stores the string, and nothing here reads it, so no displayed text
        /// changes. In Infragistics it replaces the control's text for that resource name.
        /// </summary>
        public static void SetCustomizedString(string name, string value)
        {
            _strings[name] = value;
        }
    }
}

namespace Infragistics.Windows.Resources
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

// Run-time stand-in for the ribbon controls of the Infragistics WPF suite (XAML namespace
// http://infragistics.com/Ribbon), which NuGet does not serve: the window, its content host, the
// ribbon with its tabs, groups, application menu and contextual tab groups, and the button tool
// with its caption.
// Each is the plain WPF control it acts as.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/Ribbon", "Infragistics.Windows.Ribbon")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Infragistics.Windows.Ribbon
{
    public class XamRibbonWindow : Window
    {
    }

    /// <summary>
    /// Shows the ribbon above the window's content.
    /// </summary>
    public class RibbonWindowContentHost : HeaderedContentControl
    {
        public XamRibbon Ribbon
        {
            get { return this.Header as XamRibbon; }
            set { this.Header = value; }
        }
    }

    /// <summary>
    /// A tab control whose tabs are the ribbon tabs; the tabs of a contextual group join it when
    /// the group is added. Its template (Themes/Generic.xaml) shows the application menu's items
    /// to the left of the tab headers.
    /// </summary>
    public class XamRibbon : TabControl
    {
        private readonly ContextualTabGroupCollection _contextualTabGroups = new ContextualTabGroupCollection();

        static XamRibbon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XamRibbon), new FrameworkPropertyMetadata(typeof(XamRibbon)));
        }

        public XamRibbon()
        {
            this._contextualTabGroups.CollectionChanged += this.contextualTabGroupsChanged;
        }

        public ApplicationMenu ApplicationMenu { get; set; }

        public ItemCollection Tabs
        {
            get { return this.Items; }
        }

        public ContextualTabGroupCollection ContextualTabGroups
        {
            get { return this._contextualTabGroups; }
        }

        public RibbonTabItem SelectedTab
        {
            get { return this.SelectedItem as RibbonTabItem; }
            set { this.SelectedItem = value; }
        }

        private void contextualTabGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ContextualTabGroup group in e.NewItems)
                {
                    foreach (RibbonTabItem tab in group.Tabs)
                    {
                        this.Items.Add(tab);
                    }
                }
            }
        }
    }

    public class ApplicationMenu : ItemsControl
    {
    }

    /// <summary>
    /// A button that shows its caption.
    /// </summary>
    public class ButtonTool : Button
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(ButtonTool),
                new PropertyMetadata(null, (d, e) => ((ButtonTool)d).Content = e.NewValue));

        public string Caption
        {
            get { return (string)this.GetValue(CaptionProperty); }
            set { this.SetValue(CaptionProperty, value); }
        }
    }

    /// <summary>
    /// A tab whose groups stand side by side.
    /// </summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        private readonly StackPanel _groups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            this.Content = this._groups;
        }

        public UIElementCollection Groups
        {
            get { return this._groups.Children; }
        }
    }

    public class RibbonGroup : ItemsControl
    {
    }

    /// <summary>
    /// Tabs shown only while the group is visible; hiding the group moves the ribbon's selection
    /// off its tabs.
    /// </summary>
    public class ContextualTabGroup
    {
        private readonly ObservableCollection<RibbonTabItem> _tabs = new ObservableCollection<RibbonTabItem>();
        private bool _isVisible = true;

        public string Key { get; set; }

        public ObservableCollection<RibbonTabItem> Tabs
        {
            get { return this._tabs; }
        }

        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }
            set
            {
                this._isVisible = value;
                foreach (RibbonTabItem tab in this._tabs)
                {
                    tab.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
                // A hidden tab that was selected hands the selection to the ribbon's first visible
                // tab.
                RibbonTabItem selected = this._tabs.FirstOrDefault(tab => tab.IsSelected);
                if (!value && selected != null)
                {
                    XamRibbon ribbon = (XamRibbon)ItemsControl.ItemsControlFromItemContainer(selected);
                    ribbon.SelectedTab = ribbon.Tabs.OfType<RibbonTabItem>().FirstOrDefault(tab => tab.Visibility == Visibility.Visible);
                }
            }
        }
    }

    public class ContextualTabGroupCollection : ObservableCollection<ContextualTabGroup>
    {
        public ContextualTabGroup this[string key]
        {
            get { return this.FirstOrDefault(group => group.Key == key); }
        }
    }
}

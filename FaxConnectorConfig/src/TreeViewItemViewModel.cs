/*
 * Base view model for a node in the configuration tree, wrapping a fax machine and an optional
 * data object for the tree item's bindings. It derives from DependencyObject, so Name, IsEnabled
 * and IsIconEnabled are dependency properties with their own change notification. The other
 * members raise PropertyChanged instead. As a DependencyObject, an instance belongs to the thread
 * that created it. Nodes link upward through Parent and downward through Children, and expansion
 * spreads from a node to its ancestors.
 */
#region Using Directives

using Meldanix.Integrations.Fax;

using Microsoft.Win32;

using System;
using System.ComponentModel;
using System.Windows;


using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ServiceProcess;

#endregion

namespace FaxConnectorConfig
{
    /// <summary>
    /// Base class for all ViewModel classes displayed by TreeViewItems.  
    /// This acts as an adapter between a raw data object and a TreeViewItem.
    /// Implements the INotifyPropertyChanged interface:
    /// http://msdn.microsoft.com/en-us/library/system.componentmodel.inotifypropertychanged.aspx
    /// </summary>
    public class TreeViewItemViewModel : DependencyObject, INotifyPropertyChanged
    {
        #region Data

        /// <summary>
        /// These properties are registered without metadata, so Name defaults to null. IsEnabled
        /// and IsIconEnabled default to false until the constructor sets both to true.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
                DependencyProperty.Register("Name",
                    typeof(string),
                    typeof(TreeViewItemViewModel));

        public static readonly DependencyProperty IsEnabledProperty =
                DependencyProperty.Register("IsEnabled",
                    typeof(bool),
                    typeof(TreeViewItemViewModel));

        public static readonly DependencyProperty IsIconEnabledProperty =
                DependencyProperty.Register("IsIconEnabled",
                    typeof(bool),
                    typeof(TreeViewItemViewModel));

        /// <summary>
        /// Link to the enclosing node. Adding a node to Children does not set it, so whoever builds
        /// the tree must set it, or expansion won't reach the ancestors.
        /// </summary>
        private TreeViewItemViewModel _parent = null;

        private bool _isSelected = false;

        private bool _isExpanded = false;

        private FaxServiceMachine _machine = null;

        private object _dataContext = null;

        private string _name = String.Empty;

        private BitmapImage _icon = null;

        private UserControl _panel = null;

        #endregion // Data

        public TreeViewItemViewModel(FaxServiceMachine machine)
        {
            Machine = machine;
            this.Children = new ObservableCollection<TreeViewItemViewModel>();
            IsEnabled = true;
            IsIconEnabled = true;
        }

        #region Properties

        public FaxServiceMachine Machine
        {
            get { return _machine; }
            set { _machine = value; RaisePropertyChanged("Machine"); }
        }

        /// <summary>
        /// Falls back to Machine while no data object is set, so assigning null brings that
        /// fallback back.
        /// </summary>
        public object DataContext
        {
            get
            {
                object retVal = _dataContext;

                if (_dataContext == null)
                {
                    retVal = this.Machine;
                }
                return retVal;
            }
            set { _dataContext = value; RaisePropertyChanged("DataContext"); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
            set { _parent = value; RaisePropertyChanged("Parent"); }
        }

        public BitmapImage Icon
        {
            get { return _icon; }
            set { _icon = value; RaisePropertyChanged("Icon"); }
        }

        public ObservableCollection<TreeViewItemViewModel> Children { get; set; }

        /// <summary>
        /// Each read pushes the current DataContext onto the panel before returning it. A panel
        /// assigned before the data object therefore still ends up bound to that object.
        /// </summary>
        public UserControl Panel
        {
            get
            {
                if (_panel != null)
                {
                    _panel.DataContext = DataContext;
                }
                return _panel;
            }
            set { _panel = value; RaisePropertyChanged("Panel"); }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #region Methods

        /// <summary>
        /// Setting true walks up through every parent to the root, and each parent raises
        /// IsExpanded if its value changes. The walk runs even when this node was already expanded.
        /// Setting false affects only this node.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Raises only on a real change, so assigning the same value again raises nothing.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public bool IsIconEnabled
        {
            get { return (bool)GetValue(IsIconEnabledProperty); }
            set { SetValue(IsIconEnabledProperty, value); }
        }

        protected void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}

/*
 * Maintains the permission objects shown in userGrid, but only when its DataSource is an
 * ObservableCollection of PermissionObject; any other source is left untouched. Adding opens a
 * UserSearchControl modally with the same DataContext. If that dialog returns true, the records
 * selected in its grid are copied over, skipping any already present by name, parent ID and ID.
 * Removing deletes the records selected in userGrid.
 */
using Meldanix.Integrations.Fax;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace FaxConnectorConfig
{
  /// <summary>
  /// Interaction logic for UserMappingControl.xaml
  /// </summary>
  public partial class UserMappingControl : UserControl
  {
    public UserMappingControl()
    {
      this.InitializeComponent();            
    }

    private void AddClick(object sender, RoutedEventArgs e)
    {
      UserSearchControl UserSearch = new UserSearchControl();
      UserSearch.DataContext = this.DataContext;
      UserSearch.Owner = Application.Current.MainWindow;

      bool? userSelectedOK = UserSearch.ShowDialog();

      ObservableCollection<PermissionObject> currentItems = userGrid.DataSource as ObservableCollection<PermissionObject>;

      if (userSelectedOK == true)
      {
        foreach (Record row in UserSearch.userGrid.SelectedItems.Records)
        {
          DataRecord r = (DataRecord)row;
          if (currentItems != null)
          {
            PermissionObject newSelection = r.DataItem as PermissionObject;
            // Contains with PermissionObjectComparer matches on field values, so an equal object
            // loaded separately is not added twice.
            if (!currentItems.Contains(newSelection, new PermissionObjectComparer()))
            {
              currentItems.Add(newSelection);
            }
          }
        }
      }
    }

    private void RemoveClick(object sender, RoutedEventArgs e)
    {
      // Selected items are collected before anything is removed, so the loop over the grid's
      // selection finishes before its data source changes.
      List<PermissionObject> rowsToDelete = new List<PermissionObject>();
      foreach (Record row in userGrid.SelectedItems.Records)
      {
        DataRecord r = (DataRecord)row;
        rowsToDelete.Add(r.DataItem as PermissionObject);
      }

      if (userGrid.DataSource is ObservableCollection<PermissionObject>)
      {
        foreach (PermissionObject entry in rowsToDelete)
        {
          (userGrid.DataSource as ObservableCollection<PermissionObject>).Remove(entry);
        }
      }
    }
  }
}

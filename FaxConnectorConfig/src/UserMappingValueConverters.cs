/*
 * NotNullConverter maps a value to true when it is non-null and to false otherwise, and works one
 * way only. PermissionObjectComparer counts two permission objects as equal when Name, ParentID
 * and ID all match.
 */
using Meldanix.Integrations.Fax;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace FaxConnectorConfig
{
    class NotNullConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value != null)
        return true;
      else
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class PermissionObjectComparer : IEqualityComparer<PermissionObject>
  {
    public bool Equals(PermissionObject x, PermissionObject y)
    {
      return x.Name == y.Name && x.ParentID == y.ParentID && x.ID == y.ID;
    }

    public int GetHashCode(PermissionObject obj)
    {
      // Hashes the same three fields that Equals compares, so equal objects get equal hashes. For
      // example, ID 5, name Ops and parent 2 hash the string 5||Ops||2.
      return (obj.ID + "||" + obj.Name + "||" + obj.ParentID).GetHashCode();
    }
  }
}

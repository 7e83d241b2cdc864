using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Rhino.ViewModels
{
  /// <summary>Raises PropertyChanged for a property named by an expression: () =&gt; Title.</summary>
  public class NotificationObject : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
    {
      var member = property.Body as MemberExpression;
      if (member == null)
        throw new ArgumentException("The expression must name a property", "property");
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(member.Member.Name));
    }

    /// <summary>Stores the value and raises PropertyChanged; false when the value was already there.</summary>
    protected bool SetProperty<T>(Expression<Func<T>> property, T value, ref T field)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
        return false;
      field = value;
      RaisePropertyChanged(property);
      return true;
    }
  }

  public class ViewModelBase : NotificationObject
  {
  }
}

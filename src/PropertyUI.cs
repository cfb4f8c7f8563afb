/*
 * An ObjectUI row bound to a property; its FieldInfo member returns the PropertyInfo.
 */
using System.Reflection;

public class PropertyUI : ObjectUI {
  public PropertyUI(PropertyInfo info, object obj) : base(info, obj) {}
  public PropertyUI(PropertyInfo info, object obj, string name) : base(info, obj, name) {}

  public PropertyInfo FieldInfo {
    get { return (PropertyInfo)_memberInfo; }
  }
}

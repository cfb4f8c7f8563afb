/*
 * An ObjectUI row bound to a field, exposing its reflected FieldInfo.
 */
using System.Reflection;

public class FieldUI : ObjectUI {
  public FieldUI(FieldInfo info, object obj) : base(info, obj) {}
  public FieldUI(FieldInfo info, object obj, string name) : base(info, obj, name) {}

  public FieldInfo FieldInfo {
    get { return (FieldInfo)_memberInfo; }
  }

}

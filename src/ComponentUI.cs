/*
 * Draws one component as a collapsible IMGUI row: a +/- button, a toggle labelled with the
 * component's type name and, when expanded, ObjectUI rows for its properties and fields. The rows
 * are built once in the constructor, and OnDraw must run inside an OnGUI pass.
 */
using System.Collections.Generic;
using UnityEngine;


public class ComponentUI {
  private GUIStyle _buttonLight;
  private bool _isExpanded;
  protected List<ObjectUI> _members = new List<ObjectUI>();

  Component _component;

  public ComponentUI(Component obj) {
    this._component = obj;

    this._buttonLight = MonoSingleton<Console>.One.ButtonLight;
    // The component is reflected into member rows once, here; every later draw reuses the same
    // rows.
    ObjectUI.AddMembers(this._members, this._component);
  }

  public bool IsExpanded {
    get { return _isExpanded; }
    set { _isExpanded = value; }
  }
  public Component Component {
    get { return this._component; }
  }

  public void Toggle() {
    this._isExpanded = !_isExpanded;
  }
  public void OnDraw() {
    GUILayout.BeginHorizontal();
    {
      GUILayout.BeginVertical(GUILayout.Width(10));
      if (GUILayout.Button((_isExpanded ? "-" : "+"), _buttonLight, GUILayout.Width(10))) {
        Toggle();
      }
      GUILayout.EndVertical();

      GUILayout.BeginVertical();
      {
        // The cast requires a Behaviour; GameObjectUI creates ComponentUI instances only from
        // Behaviour components.
        Behaviour b = (Behaviour)this._component;
        bool enabled = GUILayout.Toggle(b.enabled, this._component.GetType().Name);

        if (this._isExpanded) {
          foreach (var member in this._members) {
            member.OnDraw();
          }

          GUILayout.Space(2.5f);
        }
      }

      GUILayout.EndVertical();
    }
    GUILayout.EndHorizontal();

    GUILayout.Space(2.5f);
  }
}

/*
 * Models one node of a scene hierarchy tree: it holds a ComponentUI row for each Behaviour on its
 * GameObject and builds child nodes from the transform's children only when expanded. Collapsing
 * keeps the child list if any child is itself expanded, so nested expansion survives a collapse
 * and re-expand; otherwise the children are dropped and rebuilt on the next expand.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectUI {
  private bool _isExpanded;
  private GameObject _object;

  private List<ComponentUI> _components = new List<ComponentUI>();

  private List<GameObjectUI> _children = new List<GameObjectUI>();
  public GameObjectUI(GameObject obj) {
    this._object = obj;

    // Only Behaviour components are collected, so components such as Transform or renderers get no
    // row; the list is fixed at construction.
    var behaviours = this.GameObject.GetComponents<Behaviour>();
    foreach (var behaviour in behaviours) {
      this._components.Add(new ComponentUI(behaviour));
    }
  }

  public bool HasChildren {
    get {
      // Unity's overloaded null check also treats a destroyed GameObject as null, so these report
      // false instead of touching it.
      return _object != null && _object.transform.childCount > 0;
    }
  }

  public bool IsActive {
    get {
      return _object != null && _object.activeInHierarchy;
    }
  }

  public bool IsExpanded {
    get {
      return this._isExpanded;
    }
    protected set {
      this._isExpanded = value;
      if (this._isExpanded) {
        this._Expand();
      } else {
        this._Collapse();
      }
    }
  }

  public List<GameObjectUI> Children {
    get {
      // Returns null, not an empty list, when the node is collapsed or has no children, so callers
      // must check.
      if (this.HasChildren && this.IsExpanded) {
        return _children;
      }

      return null;
    }

  }
  public List<ComponentUI> Components {
    get {
      return this._components;
    }
  }
  public GameObject GameObject {
    get {
      return this._object;
    }
  }

  void _Collapse() {
    this._isExpanded = false;

    // Only each direct child's own flag is checked; grandchildren are not inspected.
    bool hasGoodKid = false;

    //remove children, if no children is expanded
    foreach (var child in _children) {
      if (child.IsExpanded) {
        hasGoodKid = true;
        break;
      }
    }

    if (!hasGoodKid) {
      this._children.Clear();
    }
  }

  public void Collapse() {
    if (!this._isExpanded) {
      return;
    }

    this._Collapse();
  }

  public void _Expand() {
    this._isExpanded = true;

    // Builds only into an empty list, so children kept by _Collapse are reused with their
    // expansion state, and a child added to the transform afterwards does not appear.
    if (HasChildren && this._children.Count == 0) {
      foreach (Transform child in this._object.transform) {
        this._children.Add(new GameObjectUI(child.gameObject));
      }
    }
  }

  public void Expand() {
    if (this._isExpanded) {
      return;
    }

    this._Expand();
  }
  public void Toggle() {
    if (this.IsExpanded) {
      Collapse();
    } else {
      Expand();
    }
  }
}

/*
 * Stores HFSM states keyed by their Type and exposes them through IHFSMStateList for HFSMImpl;
 * positional lookups follow the dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class HFSMStateDict : Dictionary<System.Type, HFSMState>, IHFSMStateList
{
	public new HFSMState this[int i] {
		get {
			return this.ElementAt (i).Value;
		}
		set {
		}
	}

	public List<HFSMState> GetStates()
	{
		return this.Values.ToList ();
	}

	/// <summary>
	/// Counts keys in enumeration order, so the result matches the int indexer's position for the
	/// same type; -1 means the type is absent.
	/// </summary>
	public int GetStateIndex( System.Type t )
	{
		int index = 0;
		foreach( var key in this.Keys )
		{
			if( key == t )
			{
				return index;
			}
			index++;
		}
		return -1;
	}

	public void BeginInitialize(Type hfsmID)
	{
	}

	public void EndInitialize(Type hfsmID)
	{
	}

	int IHFSMStateList.Count {
		get {
			return base.Count;
		}
	}

	void IHFSMStateList.Clear()
	{
		base.Clear ();
	}

	void IHFSMStateList.Add(System.Type t, HFSMState s)
	{
		base.Add (t, s);
	}
	bool IHFSMStateList.TryGetValue(System.Type t, out HFSMState state)
	{
        return base.TryGetValue(t, out state);
	}
	bool IHFSMStateList.ContainsKey(System.Type t)
	{
		return base.ContainsKey (t);
	}
}

public abstract class HFSM : HFSMImpl<HFSMStateDict> { }

/*
 * Base for components showing one resource per language index, registered with LocalizationManager
 * so it can refresh them.
 */
using UnityEngine;

namespace ValriZo
{
	public abstract class IBaseMultiLangUI : MonoBehaviour
	{
		public bool RefreshUIOnStart = true;
		public abstract void RefreshUI (int langIndex);
		public abstract void AddLangResource (int langIndex);
		public abstract void RemoveLangResource (int langIndex);


		private bool _hasRegistered;

		public virtual void Start ()
		{
			// ForceRefresh also returns once registered, so it refreshes only if called before
			// Start.
			if (_hasRegistered)
				return;
			
			LocalizationManager.Inst.RegisterMultiLangUI (this);

			if(RefreshUIOnStart)
				RefreshUI (LocalizationManager.Inst.CurrentLangIndex);
			
			_hasRegistered = true;
		}

		public virtual void ForceRefresh()
		{
			if (_hasRegistered)
				return;

			LocalizationManager.Inst.RegisterMultiLangUI (this);
			RefreshUI (LocalizationManager.Inst.CurrentLangIndex);
			_hasRegistered = true;
		}

		public virtual void OnDestroy(){
			// Inst logs an error and returns null when no manager exists; this check covers that
			// case.
			if(LocalizationManager.Inst!=null)
				LocalizationManager.Inst.UnRegisterMultiLangUI (this);
		}

	}
}

/*
 * A counted waiting indicator. Each Show gets a new id and an entry, the loading UI opens on the
 * first entry and closes when the last one is removed. idList and waitingList are parallel by
 * index, so every add or remove must change both at the same position. Update adds elapsed time to
 * entries that have a positive timeout, and when one expires it hides that entry and raises
 * OnTimeout with its id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ValriZo;
using VeldaNo;
using System;

namespace VeldaNo
{
    public class WaitingUIHandler : ISingletonMonoDynamic<WaitingUIHandler>
	{
		[SerializeField]
		private LoadingUI _loadingUI;

		/// <summary>
		/// Ids only increase, so the first id is 1 and no id is reused during this instance.
		/// </summary>
		private int idStack;
		private List<int> idList = new List<int>();
		private List<Data> waitingList = new List<Data>();
		public class Data
        {
			public string Reason;
			public float Timeout;//秒
			public float Duration;//秒
			public bool OutOfTime;
		}
		public event Action<int> OnTimeout;
		private Queue<int> waitToAddIDQueue = new Queue<int>();
		private Queue<int> waitToRemoveIDQueue = new Queue<int>();

		private void Update()
        {
            for (int i = 0; i < waitingList.Count; ++i)
			{
				// A timeout of 0 or less never expires.
				if (waitingList[i].Timeout <= 0)
					continue;

				if (waitingList[i].Duration >= waitingList[i].Timeout)
				{
					int _id = idList[i];
					Debug.LogWarning("[WaitingUI][等待任務過期]:" + waitingList[i].Reason+ "(ID:"+_id+")");
                    Hide(_id);
                    if (OnTimeout != null)
                    {
						OnTimeout(_id);
                    }
					// Hide shifted the list indices, so the loop stops here. At most one entry
					// expires per frame, and later entries get no time added this frame.
					break;
				}
				
				// Time is added after the check. For example, with a timeout of 2, the entry
				// expires on the first frame that sees at least 2 seconds accumulated.
				waitingList[i].Duration += Time.deltaTime;
			}
        }

		/// <summary>
		/// 呼叫顯示，並傳回ID(用於結束顯示)
		/// </summary>
		/// <param name="reason">顯示等候的原因</param>
		/// <param name="timeout">0為無逾時時間</param>
		/// <returns></returns>
		public int Show(string reason, float timeout = 0)
		{
			idStack++;
			// The loading UI opens only when this is the first active entry.
			if (idList.Count == 0)
			{
				open();
			}

			idList.Add(idStack);
            waitingList.Add(new Data() { Reason = reason, Timeout = timeout, Duration = 0 });
			return idStack;
        }

        /// <summary>
        /// 隱藏對應ID的顯示
        /// </summary>
        /// <param name="id"></param>
        public void Hide(int id)
        {
			if (idList.Contains(id))
			{
				int _index = idList.FindIndex((f) => f == id);
				idList.RemoveAt(_index);
				waitingList.RemoveAt(_index);
			}
			else
			{
				Debug.Log("[WaitingUI][找不到要移除的等待任務]:(ID:"+id + ")");
			}
			// close runs whenever the list is empty, even if the id was not found.
			if (idList.Count == 0)
			{
				close();
			}
		}

        /// <summary>
        /// 隱藏當前顯示的
        /// </summary>
        public void HideAll()
		{
			idList.Clear();
			waitingList.Clear();
			close();
		}

        /// <summary>
        /// 隱藏對應List列表中的ID
        /// </summary>
        /// <param name="ids"></param>
        public void Hide(List<int> ids)
        {
			for (int i = 0; i < ids.Count; ++i)
			{
				if (idList.Contains(ids[i]))
				{
					int _index = idList.FindIndex((f) => f == ids[i]);
					idList.RemoveAt(_index);
					waitingList.RemoveAt(_index);
				}
				// close is checked on every iteration, so it can run before the loop over ids
				// finishes.
				if (idList.Count == 0)
				{
					close();
				}
			}
			// The caller's list is emptied after processing.
			ids.Clear();
		}

		public bool IsShowing()
        {
			return waitingList.Count > 0;
        }

		private void open()
		{
			_loadingUI.Show(0);
		}

		private void close()
		{
			_loadingUI.Hide();
		}

	}
}

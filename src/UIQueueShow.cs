using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// UI show in order
/// </summary>
public static class UIQueueShow
{
	/// <summary>
	/// Tuple 使用 queue 呼叫要顯示的物件. 數字越大優先度越高.
	/// </summary>
	private static Queue<(GameObject go, int priority)> _showQueue = new Queue<(GameObject, int)>();
	/// <summary>
	/// Objects stay in their tag's list after closing and are never removed here, so entries may
	/// already be destroyed.
	/// </summary>
	private static Dictionary<string, List<GameObject>> _uiTagCatalog = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Unity's null check makes !_current true once the shown object is destroyed, so the next add
	/// shows at once.
	/// </summary>
	private static GameObject _current = null;
	private static bool _active = true;
	/// <summary>
	/// 加入至 Queue 當中
	/// </summary>
	/// <param name="uiObj">要顯示的 UI 物件</param>
	/// <param name="onEnable">UI 顯示時的 Action</param>
	/// <param name="priority">數字越大優先度越高</param>
	public static void AddToQueue(GameObject uiObj, System.Action onEnable = null, int priority = 1, string tag = "")
	{
		if (uiObj == null)
		{
			return;
		}

		_showQueue = _showQueue ?? new Queue<(GameObject, int)>();

		_showQueue.Enqueue((uiObj, priority));

		if (_uiTagCatalog.ContainsKey(tag))
		{
			_uiTagCatalog[tag].Add(uiObj);
		}
		else
		{
			_uiTagCatalog.Add(tag, new List<GameObject> { uiObj });
		}

		Sort();
		UIEnableTracker enableTracker;
		if (onEnable != null)
		{
			enableTracker = uiObj.AddComponent<UIEnableTracker>();
			if (enableTracker != null)
			{
				enableTracker.Setup(onEnable);
			}
		}

		if (uiObj != null)
		{
			// Queued objects start hidden; only ShowNextUI activates them.
			uiObj.SetActive(false);
		}

		if (!_current && _active)
		{
			ShowNextUI();
			return;
		}

		// Chaining: every object but the last to show holds one tracker that calls ShowNextUI when
		// it closes. uiObj sorted ahead of a waiting object takes one itself; at the end of the
		// queue, the object ahead of it, or the one on screen, takes it.
		UICloseTracker closeTracker = null;
		var arr = _showQueue.ToArray();
		if (arr[arr.Length - 1].go != uiObj)
		{
			closeTracker = uiObj.AddComponent<UICloseTracker>();
		}
		//如果 queue 裡面有超過一個物件，使用倒數第二個物件來追蹤
		else if (_showQueue.Count > 1)
		{
			if (arr[arr.Length - 2].go.gameObject != null)
			{
				closeTracker = arr[arr.Length - 2].go.gameObject.AddComponent<UICloseTracker>();
			}
		}
		else if (_current)
		{
			closeTracker = _current.AddComponent<UICloseTracker>();
		}
		if (closeTracker != null)
		{
			closeTracker.Setup(ShowNextUI);
		}

		return;
	}
	/// <summary>
	/// 渲染客戶端開關
	/// </summary>
	/// <param name="active">開關</param>
	public static void SetActive(bool active)
	{
		// While inactive, adds only queue up; turning back on shows the next one unless one is
		// already on screen.
		_active = active;
		if (active && !_current && _showQueue != null && _showQueue.Count > 0)
		{
			ShowNextUI();
		}
	}

	private static void ShowNextUI()
	{
		// Skips entries destroyed while waiting; if every entry is gone, _current ends on a
		// destroyed object and tests false.
		while (_showQueue.Count > 0)
		{
			_current = _showQueue.Dequeue().go;

			if (_current)
			{
				_current.SetActive(true);
				break;
			}
		}
	}
	private static void Sort()
	{
		_showQueue = new Queue<(GameObject, int)>(_showQueue.OrderByDescending(x => x.priority));
	}
	/// <summary>
	/// 透過 tag 關閉UI，需使用 CloseUIEvent
	/// </summary>
	/// <param name="tag"></param>
	public static void CloseUI(string tag)
	{
		if (_uiTagCatalog.ContainsKey(tag))
		{
			foreach (var ui in _uiTagCatalog[tag])
			{
				if (ui)
				{
					// Windows on screen close through their CloseUIEvent; hidden ones or those
					// without it are destroyed outright.
					if (ui.gameObject.activeSelf && ui.TryGetComponent(out CloseUIEvent c))
					{
						c.DoClose(null);
					}
					else
					{
						UnityEngine.Object.Destroy(ui);
					}
				}
			}
		}
	}
}

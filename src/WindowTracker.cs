/*
 * Sends its GameObject's name to every active receiver in the scene when it starts, and again when
 * it is destroyed.
 */
using System.Linq;
using UnityEngine;

public class WindowTracker : MonoBehaviour
{
	private void Awake()
	{
		//去掉生成在名称后面的 "(Clone)"
		name = name.Replace("(Clone)", "");
	}

	private void Start()
	{
		var list = FindObjectsOfType<MonoBehaviour>().OfType<IWindowTrackerReceiver>();

		foreach (var item in list)
		{
			item.OnWindowOpen(name, gameObject);
		}
	}

	private void OnDestroy()
	{
		var list = FindObjectsOfType<MonoBehaviour>().OfType<IWindowTrackerReceiver>();

		foreach (var item in list)
		{
			item.OnWindowClose(name, gameObject);
		}
	}
}

/*
 * Shows a notice badge by switching a page selector to page 1, and hides it with page 0,
 * optionally writing a count into a text first.
 */
using Dml.UIKit;
using UnityEngine;

public class UIWithNotice : MonoBehaviour
{
	[SerializeField] private PageSelecter _noticeSelecter = null;
	[SerializeField] private UIText _noticeNumberText = null;

	public void ShowNotice()
	{
		if (_noticeSelecter == null)
		{
			return;
		}
		_noticeSelecter.SetSelectPage(1);
	}

	public void ShowNumberNotice(int num)
	{
		// Both references are needed; if either is unset, nothing changes, not even the page.
		if (_noticeSelecter == null || _noticeNumberText == null)
		{
			return;
		}
		_noticeSelecter.SetSelectPage(1);
		_noticeNumberText.text = num.ToString();
	}
	public void HideNotice()
	{
		if (_noticeSelecter == null)
		{
			return;
		}
		_noticeSelecter.SetSelectPage(0);
	}
}

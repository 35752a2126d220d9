/*
 * Rewraps a stored message to fit the target rect's width, passing the text's font settings and
 * the parent canvas scale to TextHelper. It rewraps when enabled and when a message is set, and
 * once more after the first frame if the width changed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文字自動換行
/// </summary>
public class WordCut : MonoBehaviour
{
	[SerializeField]
	private Text _Text;

	[SerializeField]
	private RectTransform _TargetRect;

	[SerializeField, Header("Limit Line")]
	private bool _HaveLimitLine;

	[SerializeField]
	private int _TextLimitLine;

	private string _Message;

	private float _RectWidth;

	public string GetText
	{
		get { return _Text.text; }
	}

	protected void Awake()
	{
		Canvas.ForceUpdateCanvases();
	}

	protected IEnumerator Start()
	{
		//多等一偵渲染物件，RectTransform 才正確

		yield return new WaitForEndOfFrame();

		// This compares against the width saved at the last wrap, so it only redoes the work if
		// layout changed the rect.
		if (!Mathf.Approximately(_RectWidth, _TargetRect.rect.width))
		{
			UpdateMessage();
		}
	}

	protected void OnEnable()
	{
		UpdateMessage();
	}

	public void SetMessage(string message)
	{
		_Message = message;

		UpdateMessage();
	}

	private void UpdateMessage()
	{
		// Before any SetMessage there is nothing to wrap, so the text stays as it is.
		if (_Message == null)
		{
			return;
		}

		var arrangeText = TextHelper.GetArrangeText(_Message, _TargetRect.rect.width, _Text.font, _Text.fontSize,
			_Text.fontStyle, _TargetRect.GetComponentInParent<Canvas>().scaleFactor, _Text.resizeTextForBestFit,
			_HaveLimitLine,
			_TextLimitLine,
			false);

		_Text.text = arrangeText;

		_RectWidth = _TargetRect.rect.width;
	}
}

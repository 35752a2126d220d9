/*
 * Fills a dialog's three labels and wires the confirm button so it runs the optional callback and
 * then closes through the inherited DoClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITextContent : CloseUIEvent
{
	[SerializeField] private Text title;
	[SerializeField] private Text content;
	[SerializeField] private Text confirm;

	[SerializeField] private Button confirmButton;
	[SerializeField] private GameObject closeButton;

	public void Setup(string title, string content, string confirm, Action onConfirm = null, bool hideCloseButton = false)
	{
		this.title.text = title;
		this.content.text = content;
		this.confirm.text = confirm;
		// The callback runs before DoClose, so it still sees the dialog open.
		confirmButton.onClick.AddListener(() =>
		{
			onConfirm?.Invoke();
			DoClose(null);
		});


		closeButton.SetActive(!hideCloseButton);
	}
}

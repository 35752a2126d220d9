using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a new guest's id and password, with a button to save a capture of them and one to start.
/// </summary>
public class UICreateGuestID : MonoBehaviour
{
    public struct Param
    {
        public Action OnSetGuestID;
        public Action OnScreenshot;
        public Action OnStartGame;
    }

    [SerializeField] private Text idText;
    [SerializeField] private Text passwordText;
    [SerializeField] private Button screenshotButton;
    [SerializeField] private Button startGameButton;

    private Param param;

    public void Setup(Param param)
    {
        this.param = param;
        screenshotButton.onClick.AddListener(() => param.OnScreenshot?.Invoke());
        startGameButton.onClick.AddListener(() => param.OnStartGame?.Invoke());
    }

    public void SetGuestID(string id, string password)
    {
        idText.text = id;
        passwordText.text = password;
        gameObject.SetActive(true);
        param.OnSetGuestID?.Invoke();
    }
}

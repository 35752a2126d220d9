using GoogleMobileAds.Common;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class CaptureScreenBlocker : MonoBehaviour
{

    private InputAction printScreenAction;
    private InputAction leftCtrlAction, rightCtrlAction;
    private InputAction leftWindowsAction, rightWindowsAction;
    private InputAction leftCommandAction, rightCommandAction;
    private InputAction leftShiftAction, rightShiftAction;
    [SerializeField] private GameObject _blocker;
    private float lastTimeRestrictKeyPressed;
    private bool _isSecureModeEnabled;

    public static void Create()
    {
        var prefab = Resources.Load<CaptureScreenBlocker>("ISP/Prefabs/CaptureScreenBlocker");

        if(prefab == null)
        {
            throw new Exception("Create secure screen manager failed. Missing prefab");
        }

        Instantiate(prefab);
    }

    private void Awake()
    {
        AppStateEventNotifier.AppStateChanged += OnAppStateChange;
        SetupRestrictKeyObserver();
    }


    private void OnDestroy()
    {
        AppStateEventNotifier.AppStateChanged -= OnAppStateChange;
        CleanupRestrictKeyObserver();
        DisableSecureMode();
    }

    void Start()
    {
        EnableSecureMode();
    }

    private void SetupRestrictKeyObserver()
    {
        printScreenAction = new InputAction("printScreen", InputActionType.Value, "<Keyboard>/printScreen");
        leftCtrlAction = new InputAction("leftCtrl", InputActionType.Value, "<Keyboard>/leftCtrl");
        rightCtrlAction = new InputAction("rightCtrl", InputActionType.Value, "<Keyboard>/rightCtrl");
        leftWindowsAction = new InputAction("leftWindows", InputActionType.Value, "<Keyboard>/leftWindows");
        rightWindowsAction = new InputAction("rightWindows", InputActionType.Value, "<Keyboard>/rightWindows");
        leftCommandAction = new InputAction("leftCommand", InputActionType.Value, "<Keyboard>/leftCommand");
        rightCommandAction = new InputAction("rightCommand", InputActionType.Value, "<Keyboard>/rightCommand");
        leftShiftAction = new InputAction("leftShift", InputActionType.Value, "<Keyboard>/leftShift");
        rightShiftAction = new InputAction("rightShift", InputActionType.Value, "<Keyboard>/rightShift");

        printScreenAction.performed += OnRestrictKeyPressed;
        leftCtrlAction.performed += OnRestrictKeyPressed;
        rightCtrlAction.performed += OnRestrictKeyPressed;
        leftWindowsAction.performed += OnRestrictKeyPressed;
        rightWindowsAction.performed += OnRestrictKeyPressed;
        leftCommandAction.performed += OnRestrictKeyPressed;
        rightCommandAction.performed += OnRestrictKeyPressed;
        leftShiftAction.performed += OnRestrictKeyPressed;
        rightShiftAction.performed += OnRestrictKeyPressed;

        printScreenAction.Enable();
        leftCtrlAction.Enable();
        rightCtrlAction.Enable();
        leftWindowsAction.Enable();
        rightWindowsAction.Enable();
        leftCommandAction.Enable();
        rightCommandAction.Enable();
        leftShiftAction.Enable();
        rightShiftAction.Enable();
    }

    private void CleanupRestrictKeyObserver()
    {
        printScreenAction.Disable();
        leftCtrlAction.Disable();
        rightCtrlAction.Disable();
        leftWindowsAction.Disable();
        rightWindowsAction.Disable();
        leftCommandAction.Disable();
        rightCommandAction.Disable();
        leftShiftAction.Disable();
        rightShiftAction.Disable();

        printScreenAction.performed -= OnRestrictKeyPressed;
        leftCtrlAction.performed -= OnRestrictKeyPressed;
        rightCtrlAction.performed -= OnRestrictKeyPressed;
        leftWindowsAction.performed -= OnRestrictKeyPressed;
        rightWindowsAction.performed -= OnRestrictKeyPressed;
        leftCommandAction.performed -= OnRestrictKeyPressed;
        rightCommandAction.performed -= OnRestrictKeyPressed;
        leftShiftAction.performed -= OnRestrictKeyPressed;
        rightShiftAction.performed -= OnRestrictKeyPressed;
    }

    private void OnRestrictKeyPressed(InputAction.CallbackContext context)
    {
        lastTimeRestrictKeyPressed = Time.time;
        ShowBlocker();
    }

    public void EnableSecureMode()
    {
        if(_isSecureModeEnabled)
        {
            return;
        }

#if UNITY_ANDROID && !UNITY_EDITOR

        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        _isSecureModeEnabled = true;

        InitAndroidFlagSecure.Secure();

#endif
    }

    public void DisableSecureMode()
    {
        if(!_isSecureModeEnabled)
        {
            return;
        }

#if UNITY_ANDROID && !UNITY_EDITOR

        if(Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        _isSecureModeEnabled = false;

        InitAndroidFlagSecure.ClearSecure();

#endif

    }

    public void OnScreenshotDetected()
    {
        lastTimeRestrictKeyPressed = Time.time;
        ShowBlocker();
    }

    private void ShowBlocker()
    {
        if (_blocker)
        {
            _blocker.SetActive(true);
            StopCoroutine("DelayDisableBlocker");
            StartCoroutine(DelayDisableBlocker(1));
        }
    }

    private IEnumerator DelayDisableBlocker(float second)
    {
        yield return new WaitForSeconds(second);
        if(_blocker && Time.time - lastTimeRestrictKeyPressed >= 1)
        {
            _blocker.SetActive(false);
        }
    }

    private void OnAppStateChange(AppState state)
    {
        if(state == AppState.Foreground)
        {
            EnableSecureMode();
        }
    }
}

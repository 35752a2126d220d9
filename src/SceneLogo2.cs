/*
 * Loads the logo prefab from Resources and resizes the window. When the logo reports that its show
 * has ended, it unsubscribes and starts the game through GameInitialize.InitializeEditor.
 */
using UnityEngine;

public class SceneLogo2 : MonoBehaviour
{
    [SerializeField] private GameInitialize gameInitialize;
    

    private const string LogoPath = "NewUI/Logo";
    
    private UILogo2 logo;

    private void Start()
    {
        logo = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(LogoPath)).GetComponent<UILogo2>();
        SetupScreenSize();
        logo.OnShowEnd += SceneLogo2_OnShowEnd;
        logo.RunShowLogo();
    }

    private void SceneLogo2_OnShowEnd()
    {
        logo.OnShowEnd -= SceneLogo2_OnShowEnd;
        StartGame();
    }
 
    private void StartGame()
    {
        gameInitialize.InitializeEditor();
    }

    /// <summary>
    /// สร้างตัวช่วย ตั้งค่า หน้าจอ
    /// </summary>
    private void SetupScreenSize()
    {
        Resolution resolution = Screen.currentResolution;
        float aspectRatio = 16f / 9f;
        // The window takes 90% of the screen height, with width equal to height divided by 16/9;
        // e.g. a 1080 screen gives height 972 and width 546, in windowed mode.
        int height = Mathf.FloorToInt(resolution.height * 0.9f);
        Screen.SetResolution(Mathf.FloorToInt(height / aspectRatio), height, false);
    }
}

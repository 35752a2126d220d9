using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the checkpoint dialog: title, image and cost; its button runs the entry's onClick.
/// </summary>
public class UIResetCheckpointEntry : MonoBehaviour
{
    [SerializeField] private Text title = null;
    [SerializeField] private Text cost = null;
    [SerializeField] private Image image = null;
    [SerializeField] private ButtonManager button = null;

    public void Setup(UIResetCheckpoint.SetupParam param)
    {
        title.text = param.title;
        cost.text = param.cost.ToString();
        button.AddAndReplaceListener(param.onClick);
        param.loadImage?.Invoke(sprite => { if (image) { image.sprite = sprite; } });
    }
}

/*
 * Fills a reset dialog from a Param value and wires its buttons: one runs the caller's full-reset
 * callback, one opens a list of checkpoints to return to, and one just closes. Whether any
 * checkpoint data is present decides which of the cancel and checkpoint buttons is visible, so
 * exactly one of the two shows when both exist. Picking a checkpoint goes through a purchase
 * confirmation before the reset is sent to Firebase and to the server.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static GameEntity;
using static GameType;

public class UIResetStory : CloseUIEvent
{
    [SerializeField] private Text title = null;
    [SerializeField] private UITextTMP content = null;
    [SerializeField] private ButtonManager cancelBtn = null;
    [SerializeField] private ButtonManager resetStoryButton = null;
    [SerializeField] private ButtonManager resetToCheckpointButton = null;

    public void Setup(Param param)
    {
        if (title != null)
        {
            title.text = param.Title;
        }

        if (content != null)
        {
            content.SetMessage(param.Content);
        }

        if (resetStoryButton != null)
        {
            resetStoryButton.AddListener(() =>
            {
                param.OnResetStory?.Invoke();
                DoClose();
            });
        }

        // Null and empty arrays both count as no checkpoint. This flag hides cancel and shows the
        // checkpoint button, or the reverse.
        var hasCheckpoint = param.CheckpointDatas != null && param.CheckpointDatas.Length > 0;

        if (cancelBtn)
        {
            cancelBtn.AddAndReplaceListener(() => DoClose());
            cancelBtn.gameObject.SetActive(!hasCheckpoint);
        }

        if (resetToCheckpointButton)
        {
            resetToCheckpointButton.gameObject.SetActive(hasCheckpoint);
            resetToCheckpointButton.AddAndReplaceListener(() =>
            {
                // There is one SetupParam slot per checkpoint entry. Entries equal to their
                // default value are skipped and their slot keeps its default, so the list passed
                // on keeps the same indices as CheckpointDatas.
                if (param.CheckpointDatas.Length > 0)
                {
                    var checkpoints = new UIResetCheckpoint.SetupParam[param.CheckpointDatas.Length];
                    for (var i = 0; i < checkpoints.Length; i++)
                    {
                        var index = i;
                        var checkpoint = param.CheckpointDatas[index];
                        if (!checkpoint.Equals(default)) 
                        {
                            checkpoints[index] = new UIResetCheckpoint.SetupParam
                            {
                                cost = checkpoint.resetCost,
                                onClick = () =>
                                {
                                    // The confirm callback only sends the reset to Firebase and
                                    // the network. The button label shows resetCost, and the
                                    // dialog uses the ticket currency.
                                    param.DialogBuilder.NewConfirmPurchaseWithCurrencyDialog("แจ้งเตือน",
                                        $"ต้องการเข้าจุดเช็กพอยต์\n{checkpoint.title}\nหรือไม่"
                                        , () =>
                                        {
                                            GameFirebase.ResetToCheckpoint(checkpoint.storyId, checkpoint.label);
                                            NetworkHelper.SendResetStoryToCheckpoint((uint)checkpoint.storyId, checkpoint.label);
                                        }, null, $"เข้าเลย {checkpoint.resetCost}", CurrencyType.Ticket);
                                },
                                loadImage = checkpoint.loadImage,
                                title = checkpoint.title
                            };
                        }
                    }

                    param.DialogBuilder.NewResetCheckpointDialog(new()
                    {
                        checkpointParam = checkpoints
                    });
                }
                // This runs whether or not a checkpoint list was opened, so this dialog closes as
                // the checkpoint dialog appears.
                DoClose();
            });  
        }
    }

    public struct Param
    {
        public string Title;
        public string Content;
        public Action OnResetStory;
        public DialogBuilder DialogBuilder;
        public Action<int, string> OnResetToCheckpointStory;
        public Checkpoint.CheckpointData[] CheckpointDatas;
    }
}

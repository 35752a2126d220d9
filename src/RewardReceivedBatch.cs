/*
 * Shows a list of reward ids as dialogs one at a time, in the given order. ShowFirstQueue takes
 * the next id and passes itself to the dialog builder as that dialog's callback.
 */
using System.Collections.Generic;

public class RewardReceivedBatch
{
    private Queue<ulong> rewardQueue;
    private DialogBuilder dialogBuilder;
    
    public RewardReceivedBatch(DialogBuilder dialogBuilder, ulong[] rewardIds)
    {
        this.dialogBuilder = dialogBuilder;
        rewardQueue = new Queue<ulong>(rewardIds);
    }
    
    public void ShowFirstQueue()
    {
        // A null builder or an empty queue ends the chain.
        if (dialogBuilder == null || rewardQueue.Count == 0) return;

        int firstRewardQueue = (int)rewardQueue.Dequeue();
        dialogBuilder.NewRewardReceive(firstRewardQueue, ShowFirstQueue, new UIRewardReceive.Config
        {
            showDiamondDetail = firstRewardQueue == 0,
            showTicketDetail = firstRewardQueue == 1,
            addToQueue = true
        });
    }
}

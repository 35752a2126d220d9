using System;
using UnityEngine;

/// <summary>
/// The checkpoint dialog: one entry per checkpoint, each with its title, image and cost; clicking an
/// entry runs its onClick.
/// </summary>
public class UIResetCheckpoint : CloseUIEvent
{
    [SerializeField] private Transform parent = null;
    [SerializeField] private UIResetCheckpointEntry entryTemplate = null;

    public void Setup(Param param)
    {
        for (var i = 0; i < param.checkpointParam.Length; i++)
        {
            var entry = Instantiate(entryTemplate, parent);
            entry.name = "Checkpoint" + (i + 1);
            entry.Setup(param.checkpointParam[i]);
        }
    }

    public struct Param
    {
        public SetupParam[] checkpointParam;
    }

    public struct SetupParam
    {
        public int cost;
        public Action onClick;
        public Action<Action<Sprite>> loadImage;
        public string title;
    }
}

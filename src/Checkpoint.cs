/*
 * Holds an array of checkpoint records along with a slot count and an unlock cost, and indexes the
 * records by a "storyId_label" key for lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Checkpoint {
    public struct CheckpointData {
        public int storyId;
        public string label;
        public string title;
        public int resetCost;
        public Action<Action<UnityEngine.Sprite>> loadImage;

        public int index;
    }

    public CheckpointData[] Data { get; private set; }

    public Dictionary<string, CheckpointData> CheckpointDict = new Dictionary<string, CheckpointData>();

    public int SlotCount { get; private set; }
    public int UnlockCost { get; private set; }

    public Checkpoint(CheckpointData[] data, int slotCount, int unlockCost) {
        this.UpdateData(data, slotCount, unlockCost);
    }

    public void UpdateData(CheckpointData[] data, int slotCount, int unlockCost) {
        this.Data = data;
        // Cleared before refilling, so the dictionary reflects only the latest data. Add throws on
        // a repeated key (storyId 3 with label "a" twice gives "3_a" twice), which leaves the
        // dictionary partly filled and SlotCount and UnlockCost unchanged.
        this.CheckpointDict.Clear();
        foreach (var checkpointData in data) {
            this.CheckpointDict.Add($"{checkpointData.storyId}_{checkpointData.label}", checkpointData);
        }

        this.SlotCount = slotCount;
        this.UnlockCost = unlockCost;
    }
}

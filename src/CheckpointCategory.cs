/*
 * Builds a row of checkpoint slots under a parent transform from prefab templates. It creates one
 * saved slot per record up to slotCount, then empty slots if enabled, then one add slot if
 * enabled. Setup stores the handlers and flags that CreateContent reads. UpdateData rebuilds the
 * slots from new data with those stored settings; before Setup they are false and null, so
 * UpdateData alone shows only saved slots. A click on a saved slot reports that record's storyId
 * and label.
 */
using System;
using UnityEngine;
using Dml.UIKit;

public class CheckpointCategory : MonoBehaviour {
    [SerializeField] private ButtonManager seeAllBtn;
    [SerializeField] private Transform parent;
    [SerializeField] private CheckpointSavedSlot savedSlotTemplate;
    [SerializeField] private CheckpointSlot emptySlotTemplate;
    [SerializeField] private CheckpointAddSlot addSlotTemplate;

    private bool enableEmptyClick;

    private Action onEmptyClick;
    private Action onAddClick;

    private Action<int, string> onSavedSlotClick;

    /// <summary>
    /// Passed unchanged to the Setup of every saved slot.
    /// </summary>
    private int mode;
    private bool showAddSlot;
    private bool showEmptySlot;

    public struct SetupParam {
        public Checkpoint.CheckpointData[] checkpointDatas;
        public int slotCount;
        public int addSlotCost;
        public bool enableEmptyClick;
        public bool showEmptySlot;
        public bool showAddSlot;
        public Action onEmptyClick;
        public Action onAddClick;
        public Action<int, string> onSavedSlotClick;
        public Action onSeeAll;

        public int savedSlotClickMode;
    }

    public struct UpdateParam {
        public Checkpoint.CheckpointData[] checkpointDatas;
        public int slotCount;
        public int addSlotCost;
    }

    /// <summary>
    /// Saves the click handlers and display flags first, because CreateContent reads them. Repeated
    /// calls replace the see-all listener and the slots instead of stacking them.
    /// </summary>
    public void Setup(SetupParam param) {
        this.onAddClick = param.onAddClick;
        this.onEmptyClick = param.onEmptyClick;

        this.enableEmptyClick = param.enableEmptyClick;

        this.onSavedSlotClick = param.onSavedSlotClick;

        this.mode = param.savedSlotClickMode;
        this.showAddSlot = param.showAddSlot;
        this.showEmptySlot = param.showEmptySlot;
        if (this.seeAllBtn) {
            this.seeAllBtn.AddAndReplaceListener(param.onSeeAll);
        }
        this.ClearContent();
        this.CreateContent(param.slotCount, param.addSlotCost, param.checkpointDatas);
    }

    public void UpdateData(UpdateParam param) {
        this.ClearContent();
        this.CreateContent(param.slotCount, param.addSlotCost, param.checkpointDatas);
    }

    /// <summary>
    /// Worked case: slotCount 5 with two records and both flags on gives two saved slots, three
    /// empty slots and one add slot. With showEmptySlot off, the loop stops at index 2, leaving the
    /// two saved slots and the add slot. Records past slotCount are not shown.
    /// </summary>
    private void CreateContent(int slotCount, int addSlotCost, Checkpoint.CheckpointData[] datas) {
        for (var index = 0; index < slotCount; index++) {
            // currentIndex and checkpointData are declared inside the loop, so each click lambda
            // captures its own record rather than the last one.
            var currentIndex = index;

            // datas is read on every pass, so it must not be null when slotCount is above zero.
            // With slotCount 0 nothing is read, and only the add slot can appear.
            if (index < datas.Length) {
                var checkpointData = datas[index];
                this.CreateSavedSlot(checkpointData, currentIndex, () => { this.onSavedSlotClick?.Invoke(checkpointData.storyId, checkpointData.label); });
            } else {
                if (!this.showEmptySlot) { break; }

                this.CreateEmptySlot(this.onEmptyClick, this.enableEmptyClick);
            }
        }

        if (this.showAddSlot) {
            // The add slot always shows its price in Diamond, whatever the records hold.
            this.CreateAddSlot(this.onAddClick, addSlotCost);
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the old children stay under parent, and in
    /// childCount, while CreateContent adds the new ones in the same frame. The loop walks from the
    /// last child down.
    /// </summary>
    private void ClearContent() {
        for (int index = parent.childCount - 1; index >= 0; index--) {
            Destroy(parent.GetChild(index).gameObject);
        }
    }

    private void CreateSavedSlot(Checkpoint.CheckpointData data, int index, Action onClick) {
        if (this.savedSlotTemplate == null) {
            // Each template check runs only when that kind of slot is created, so a missing
            // empty-slot template goes unnoticed while every slot is filled.
            throw new Exception("Missing checkpoint saved slot template");
        }
        Instantiate(this.savedSlotTemplate, this.parent).Setup(onClick, data.title, index, this.mode, data.loadImage);
    }

    private void CreateEmptySlot(Action onClick, bool enableEmptyClick) {
        if (this.emptySlotTemplate == null) {
            throw new Exception("Missing checkpoint empty slot template");
        }
        Instantiate(this.emptySlotTemplate, this.parent).Setup(onClick, enableEmptyClick);
    }

    private void CreateAddSlot(Action onClick, int cost) {
        if (this.addSlotTemplate == null) {
            throw new Exception("Missing checkpoint add slot template");
        }
        Instantiate(this.addSlotTemplate, this.parent).Setup(onClick, cost, GameType.CurrencyType.Diamond);
    }
}

/*
 * Makes a Button play a chosen animation on a timer. It renames one of the button's transition
 * trigger slots to switchTo and fires it on the Animator, then restores and fires the original
 * name. The original name is read in Awake, before any swap, and each OnEnable restarts a single
 * looping coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button), typeof(Animator))]
public class ButtonAnimationTriggerer : MonoBehaviour
{
    [System.Serializable]
    private enum AnimationTrigger
    {
        Normal,
        Highlighted,
        Pressed,
        Selected,
        Disabled
    }

    private Button button;
    private Animator animator;

    [SerializeField]
    private AnimationTrigger targetToSwitch;

    /// <summary>
    /// This flag is never reset, so only the first enable in the component's life waits
    /// delayBeforeFirstSwitch.
    /// </summary>
    private bool isFirstSwitch = true;
    [SerializeField]
    private string switchTo = "";
    private string defaultTriggerName = "";
    [SerializeField]
    private float delayBeforeFirstSwitch = 2;
    [SerializeField]
    private float triggerTime = 2f;
    [SerializeField]
    private float delayForNextTrigger = 2f;

    private void Awake()
    {
        button = GetComponent<Button>();
        animator = button.GetComponent<Animator>();

        SetupDefaultName();
    }

    private void OnEnable()
    {
        SwitchTriggerAnimation();
    }

    private void SwitchTriggerAnimation()
    {
        // Clearing first keeps a single loop running. When reached from the coroutine's own tail,
        // it ends the finished run before starting the next.
        StopAllCoroutines();
        StartCoroutine(DoSwitchTriggerAnimation());
    }

    private IEnumerator DoSwitchTriggerAnimation()
    {
        if (isFirstSwitch)
        {
            yield return new WaitForSeconds(delayBeforeFirstSwitch);
            isFirstSwitch = false;
        }

        SwitchTrigger(switchTo);
        yield return new WaitForSeconds(triggerTime);
        SwitchTrigger(defaultTriggerName);
        yield return new WaitForSeconds(delayForNextTrigger);
        // With the default timings, the first switch fires 2 s after enable and the restore at 4
        // s. The next switch fires at 6 s, and the cycle repeats every 4 s.
        SwitchTriggerAnimation();
    }

    private void SwitchTrigger(string triggerName)
    {
        if (!button)
        {
            return;
        }
        // AnimationTriggers is a reference type, so setting its fields changes the names the
        // Button itself uses on later state transitions.
        AnimationTriggers buttonAnimationTriggers = button.animationTriggers;

        switch (targetToSwitch)
        {
            case AnimationTrigger.Normal:
                buttonAnimationTriggers.normalTrigger = triggerName;
                break;
            case AnimationTrigger.Highlighted:
                buttonAnimationTriggers.highlightedTrigger = triggerName;
                break;
            case AnimationTrigger.Pressed:
                buttonAnimationTriggers.pressedTrigger = triggerName;
                break;
            case AnimationTrigger.Selected:
                buttonAnimationTriggers.selectedTrigger = triggerName;
                break;
            case AnimationTrigger.Disabled:
                buttonAnimationTriggers.disabledTrigger = triggerName;
                break;
        }

        animator.SetTrigger(triggerName);
    }

    /// <summary>
    /// This must run before the first SwitchTrigger, or the stored default would be the swapped
    /// name.
    /// </summary>
    void SetupDefaultName()
    {
        AnimationTriggers buttonAnimationTriggers = button.animationTriggers;

        switch (targetToSwitch)
        {
            case AnimationTrigger.Normal:
                defaultTriggerName = buttonAnimationTriggers.normalTrigger;
                break;
            case AnimationTrigger.Highlighted:
                defaultTriggerName = buttonAnimationTriggers.highlightedTrigger;
                break;
            case AnimationTrigger.Pressed:
                defaultTriggerName = buttonAnimationTriggers.pressedTrigger;
                break;
            case AnimationTrigger.Selected:
                defaultTriggerName = buttonAnimationTriggers.selectedTrigger;
                break;
            case AnimationTrigger.Disabled:
                defaultTriggerName = buttonAnimationTriggers.disabledTrigger;
                break;
        }

    }

}

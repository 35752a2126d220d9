/*
 * Shows a countdown on one or more Text labels and raises events as it runs. SetupTimer stores the
 * format, labels and affixes, then turns the target time into seconds left. Each frame, Update
 * takes away unscaled frame time and rewrites the labels. It fires OnUpdateTime while time is
 * left, OnTimeout once at zero, then OnTimeEmpty once, which also fires straight away when no time
 * was given. UpdateTimerUI restarts it for a new target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Counts down to a time on its text(s), frame by frame: OnUpdateTime while time is left, OnTimeout when it
/// runs out, then OnTimeEmpty; a null time is empty from the start.
/// </summary>
public class CountdownTimerUI : MonoBehaviour
{
    public enum TimerType
    {
        Full,
        Digital3,
        Short,
        Mini
    }

    public UnityEvent OnTimeEmpty = new UnityEvent();
    public UnityEvent OnTimeout = new UnityEvent();
    public UnityEvent<float> OnUpdateTime = new UnityEvent<float>();

    private TimerType timerType;
    private List<Text> labels = new List<Text>();
    private string suffix;
    private string prefix;
    private float? remain;
    private bool emptySent;

    public void SetupTimer(TimerType type, DateTime? time, Text label, string suffix, string prefix)
    {
        SetupTimer(type, time, new List<Text> { label }, suffix, prefix);
    }

    public void SetupTimer(TimerType type, DateTime? time, List<Text> labels, string suffix, string prefix)
    {
        this.timerType = type;
        this.labels = labels;
        this.suffix = suffix;
        this.prefix = prefix;
        UpdateTimerUI(time);
    }

    public void UpdateTimerUI(DateTime? time)
    {
        // A target already past gives a negative remain, which the first Update clamps to 0 and
        // times out. Resetting emptySent lets OnTimeEmpty fire again for the new target.
        remain = time.HasValue ? (float)(time.Value - DateTime.Now).TotalSeconds : null;
        emptySent = false;
        ShowTime();
    }

    void Update()
    {
        if (remain.HasValue)
        {
            // Unscaled time keeps the count going while Time.timeScale is 0.
            remain = Mathf.Max(0f, remain.Value - Time.unscaledDeltaTime);
            ShowTime();
            if (remain > 0f)
            {
                OnUpdateTime.Invoke(remain.Value);
                return;
            }

            // Clearing remain makes the timeout fire once, and OnTimeEmpty follows in this same
            // frame.
            remain = null;
            OnTimeout.Invoke();
        }

        if (!emptySent)
        {
            emptySent = true;
            OnTimeEmpty.Invoke();
        }
    }

    void ShowTime()
    {
        if (!remain.HasValue)
        {
            return;
        }

        // Rounding up shows 0.3 seconds left as 1 second, so 0 appears only at the end.
        var time = FormatTime(TimeSpan.FromSeconds(Math.Ceiling(remain.Value)));
        var text = (string.IsNullOrEmpty(prefix) ? "" : prefix + " ") + time + suffix;
        foreach (var label in labels)
        {
            if (label)
            {
                label.text = text;
            }
        }
    }

    string FormatTime(TimeSpan time)
    {
        switch (timerType)
        {
            case TimerType.Full:
                // hh wraps at 24, so days are shown apart: 1 day 2 h 3 min 4 s gives "1 วัน
                // 02:03:04".
                return (time.Days > 0 ? time.Days + " วัน " : "") + time.ToString(@"hh\:mm\:ss");
            case TimerType.Digital3:
                // TotalHours folds days into the hours: 26 h 5 min shows "26:05:00".
                return $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}";
            default:
                var units = new[] { (time.Days, "วัน"), (time.Hours, "ชม."), (time.Minutes, "นาที"), (time.Seconds, "วินาที") };
                // Leading zero units are skipped. Short keeps two units and Mini keeps one, so 3 h
                // 0 min 9 s gives "3 ชม. 0 นาที" or "3 ชม.". When every unit is zero the text is
                // "0 วินาที".
                return string.Join(" ", units.SkipWhile(u => u.Item1 == 0).Take(timerType == TimerType.Short ? 2 : 1)
                    .Select(u => u.Item1 + " " + u.Item2).DefaultIfEmpty("0 วินาที"));
        }
    }
}

/*
 * Raises OnEnd whenever OnAnimationEnd is called by name, as Unity animation events do.
 */
using System;
using UnityEngine;

public class AnimationEnd : MonoBehaviour
{
    public event Action OnEnd;

    private void OnAnimationEnd()
    {
        OnEnd?.Invoke();
    }
}

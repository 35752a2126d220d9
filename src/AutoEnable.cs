/*
 * Turns the referenced behaviour back on in any frame where it is found disabled.
 */
using UnityEngine;

public class AutoEnable : MonoBehaviour
{
    [SerializeField] private Behaviour behaviour;

    private void Update()
    {
        if (!behaviour.enabled)
        {
            behaviour.enabled = true;
        }
    }
}

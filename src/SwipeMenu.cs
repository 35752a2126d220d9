/*
 * An empty MonoBehaviour that adds no fields, methods or Unity messages.
 */
using UnityEngine;

public class SwipeMenu : MonoBehaviour
{
}

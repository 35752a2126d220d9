using UnityEngine;

/// <summary>
/// The story editor's controller, handed to the editor's home scene through SceneToolHomeState.
/// </summary>
public class EditorController : MonoBehaviour
{
}

/*
 * Declares an empty Unity component with no fields or methods.
 */
using UnityEngine;

public class GameCenterEventListener : MonoBehaviour {
}

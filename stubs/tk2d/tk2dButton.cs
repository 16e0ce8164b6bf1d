// Stand-in for the 2D Toolkit plug-in: tk2dButton, a sprite button of the in-game screen. The game's buttons
// derive from it and call nothing on it; the host presses buttons by sending the handler to its object.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
}

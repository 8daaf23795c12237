// Stand-in for NGUI's UIButton: marks a clickable widget; disabling it makes it ignore input.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}

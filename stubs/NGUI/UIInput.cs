// Stand-in for NGUI's UIInput: a text field holding what the player typed.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string text = "";
}

// Stand-in for NGUI's UIPanel: the root of a group of widgets, shown and hidden with its GameObject.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}

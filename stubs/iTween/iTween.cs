// Stand-in for iTween's tween component: present on an object while a tween runs on it.
using UnityEngine;

public class iTween : MonoBehaviour
{
}

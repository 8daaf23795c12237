/*
 * Serializable bundle of a root object, its transform, a label and an icon sprite.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ResourceItem{
	public GameObject rootObj;
	public Transform rootT;
	public UILabel label;
	public UISprite icon;
}

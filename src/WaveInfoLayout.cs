/*
 * Holds serializable layout settings for a wave info display: orientations, row limit, item size,
 * offsets, and two stored positions.
 */
using UnityEngine;
using System;

[Serializable]
public class WaveInfoLayout {
	public _Orientation itemOrientation;
	public _Orientation panelOrientation;
	public int rowLimit = 3;
	public float itemWidth = 65f;
	public float itemHeight = 30f;
	public float offsetX = 15f;
	public float offsetY = 35f;
	public bool tiePanel = true;

	// Memory
	[HideInInspector] public Vector3 waveInfoPosition;
	/// <summary>
	/// Hidden from the Inspector, but still serialized with the other public fields.
	/// </summary>
	[HideInInspector] public Vector3 waveInfoPositionAlt;
}

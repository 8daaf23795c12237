/*
 * Serializable data record for one hero, with its stats, sprite names and skill descriptions.
 */
using UnityEngine;

[System.Serializable]
public class HeroItem {

	public string name;
	public int blood;
	public string attacksprite;
	public int attack;
	public string armorsprite;
	public string armor;
	public float speed;
	public string bsprite;
	/// <summary>
	/// Each skill array starts with five empty slots.
	/// </summary>
	public string[] skillsspritename = new string[5];
	public string[] skillschinesename = new string[5];
	public string[] skilldetail=new string[5];
}

/*
 * Serializable record of a tower ID and whether that tower is enabled in a level.
 */
using UnityEngine;

[System.Serializable]
public class TowerAvailability {
	public int ID;
	public bool enabledInLvl = true;
	public TowerAvailability(int id) {
		ID = id;
	}

	public TowerAvailability Clone() {
		return new TowerAvailability(ID) {
			enabledInLvl = enabledInLvl
		};
	}
	

}

/*
 * Asset that holds a list of text assets as table data.
 */
using UnityEngine;
using System.Collections.Generic;


public class OOFormManager : ScriptableObject {
    public List<TextAsset> mTableList = new List<TextAsset>();
}

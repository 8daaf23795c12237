/*
 * Holds one animal's id, name, attack, hit points, speed and skills.
 */
using UnityEngine;
using System.Collections.Generic;

class Animal {
    public int mID;
    public string mName;
    public int mAttack;
    public int mHP;
    public float mMoveSpeed;
    public List<string> mSkills;
}

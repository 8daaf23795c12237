// Stand-in for the Tower Defense Toolkit's HPAttribute: a unit's hit points, driving its HP bar.
using System;
using UnityEngine;

[Serializable]
public class HPAttribute
{
    public float HP = 100f;
    public float fullHP = 100f;
    public float fullHPDefault = 100f;
    public UnitBar bar;

    // Full HP again; the bar is reset and hidden.
    public void Reset()
    {
        HP = fullHP;
        if (bar != null)
            bar.ResetBarValue((int)fullHP);
    }

    public void GainHP(float value)
    {
        if (HP <= 0)
            return;
        HP = Mathf.Min(HP + value, fullHP);
        if (bar != null)
            bar.SetBarValue((int)HP);
    }

    // The bar shows on the first hit taken at full HP and hides at 0.
    public void Damage(float value)
    {
        bool wasFull = HP >= fullHP;
        HP = Mathf.Max(HP - value, 0f);
        if (bar == null)
            return;
        if (HP <= 0)
        {
            bar.Hide();
            return;
        }
        if (wasFull)
            bar.ResetBarValue((int)fullHP, true);
        bar.SetBarValue((int)HP);
    }
}

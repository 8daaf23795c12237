using UnityEngine;

/// <summary>
/// One achievement record. locked stays true until progress reaches maxProgress.
/// </summary>
public class AchievementItem
{
    public string name;

    public string description;

    public string rewardicon;

    public string aUISpriteName;

    public int reward;

    public bool locked;

    public bool gotReward;

    public int currentProgress;

    public int maxProgress;

    public bool AddProgress(int amount)
    {
        return SetProgress(currentProgress + amount);
    }

    /// <summary>
    /// Caps progress at maxProgress; returns true only for the call that earns the achievement.
    /// </summary>
    public bool SetProgress(int value)
    {
        currentProgress = Mathf.Min(value, maxProgress);
        if (locked && currentProgress >= maxProgress)
        {
            locked = false;
            return true;
        }
        return false;
    }
}

/*
 * Fills one achievement row's labels and sprites from its AchievementItem record. The row keeps no
 * state of its own, so Refresh must be called again after the record changes.
 */
using UnityEngine;

/// <summary>
/// One row of the achievement screen, on the "Achievement" prefab; Refresh shows its record.
/// </summary>
public class Achievement : MonoBehaviour
{
    public AchievementItem achievementitem;

    public UILabel nameLabel;

    public UILabel descriptionLabel;

    public UILabel progressLabel;

    public UILabel rewardLabel;

    public UISprite iconSprite;

    public UISprite rewardSprite;

    public UISprite lockSprite;

    public UISprite claimedSprite;

    public void Refresh()
    {
        nameLabel.text = achievementitem.name;
        descriptionLabel.text = achievementitem.description;
        // Reads like 3/10. While progress is changed only through AddProgress or SetProgress, it
        // never goes past maxProgress.
        progressLabel.text = achievementitem.currentProgress + "/" + achievementitem.maxProgress;
        rewardLabel.text = achievementitem.reward.ToString();
        iconSprite.spriteName = achievementitem.aUISpriteName;
        rewardSprite.spriteName = achievementitem.rewardicon;
        lockSprite.enabled = achievementitem.locked;
        claimedSprite.enabled = achievementitem.gotReward;
    }
}

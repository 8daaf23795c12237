/// <summary>
/// Melee heroes chase and hit creeps; Support heroes buff nearby heroes instead.
/// </summary>
public enum _AttackHeroType
{
    Melee,
    Support
}

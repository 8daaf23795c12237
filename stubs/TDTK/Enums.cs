// Stand-in for the Tower Defense Toolkit's enums: the values the game's files and the toolkit stand-in use.

public enum _TargetMode
{
    Air,
    Ground,
    Both
}

public enum _AttackMode
{
    StopNAttack
}

public enum _AttackMethod
{
    Melee,
    Projectile
}

public enum _CDTracking
{
    Precise
}

public enum _TargetingA
{
    Sphere,
    FrontalCone,
    Obstacle
}

public enum _ModifierType
{
    percentage,
    rawValueModifier,
    addictive
}

public enum _TowerClass
{
    Arrow,
    Cannon,
    Magic,
    Barrack
}

// Idle until the first wave starts, Started while the battle runs, Ended once the result is shown.
public enum _GameState
{
    Idle,
    Started,
    Ended
}

// Standard = story mode, EAG = survival, Boss = boss mode, Adventure = dialog-driven level.
public enum _GameMode
{
    Standard,
    EAG,
    Boss,
    Adventure
}

public enum _Orientation
{
}

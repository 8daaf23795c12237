using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One line of the tech tree in the save: its learned level and the star cost of each level.
/// </summary>
public class TechnicAttr
{
    public ObscuredInt level;

    public ObscuredInt[] cost;
}

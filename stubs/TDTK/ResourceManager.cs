// Stand-in for the Tower Defense Toolkit's ResourceManager: the money the HUD shows is GameControl's gold.

public class ResourceManager
{
    public static int GetMoney()
    {
        return GameControl.GetResourceVal(0);
    }
}

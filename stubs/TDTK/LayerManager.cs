// Stand-in for the Tower Defense Toolkit's LayerManager: the layer index of each kind of object.

public class LayerManager
{
    public static int LayerHero() { return 8; }
    public static int LayerHeroF() { return 9; }
    public static int LayerHeroUserControl() { return 10; }
    public static int LayerHeroMoveTarget() { return 11; }
    public static int LayerCreep() { return 12; }
    public static int LayerCreepF() { return 13; }
    public static int LayerTower() { return 14; }
    public static int LayerTerrain() { return 15; }
    public static int LayerGround() { return 16; }
    public static int LayerMisc() { return 17; }
    public static int LayerOverlay() { return 18; }
    public static int LayerMiscUIOverlay() { return 19; }
    public static int LayerNGUI() { return 20; }
}

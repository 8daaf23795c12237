// Stand-in for the Tower Defense Toolkit's BuildManager: the buildable towers, the selected build point and building.
using System.Collections.Generic;
using UnityEngine;

// The build point the player tapped.
public class BuildInfo
{
    public Vector3 position;
    public PlatformTD platform;
}

public class BuildManager : MonoBehaviour
{
    public static BuildManager buildManager;

    // Inspector settings of the level scene.
    public UnitTower[] towers;
    public float gridSize = 2f;

    private static BuildInfo buildInfo = new BuildInfo();
    private List<UnitTower> builtTowers = new List<UnitTower>();

    void Awake()
    {
        buildManager = this;
        buildInfo = new BuildInfo();
    }

    // A build position is the platform itself.
    public static void SetBuildPoint(PlatformTD platform)
    {
        buildInfo = new BuildInfo();
        buildInfo.platform = platform;
        buildInfo.position = platform.transform.position;
    }

    public static void ClearBuildPoint()
    {
        buildInfo = new BuildInfo();
    }

    public static BuildInfo GetBuildInfo()
    {
        return buildInfo;
    }

    public static UnitTower[] GetTowerList()
    {
        return buildManager.towers;
    }

    public static UnitTower GetTower(int id)
    {
        return buildManager.towers[id];
    }

    public static float GetGridSize()
    {
        return buildManager.gridSize;
    }

    // Builds the tower on the selected point and spends its cost; "" when built, else the reason.
    public static string BuildTowerPointNBuild(UnitTower prefab)
    {
        if (buildInfo.platform == null)
            return "Select a build point first";

        if (buildManager.Occupied(buildInfo.position))
            return "Build point occupied";

        int cost = prefab.GetCost()[0];
        if (cost > GameControl.GetResourceVal(0))
            return "Insufficient resource";

        buildManager.Build(prefab, buildInfo.position, buildInfo.platform);
        GameControl.GainResource(-cost);
        return "";
    }

    // Builds for free at a position (scripted towers).
    public static UnitTower BuildTowerPointNBuildAuto(UnitTower prefab, Vector3 pos, PlatformTD platform)
    {
        return buildManager.Build(prefab, pos, platform);
    }

    UnitTower Build(UnitTower prefab, Vector3 pos, PlatformTD platform)
    {
        Quaternion rot = platform != null ? platform.transform.rotation : Quaternion.identity;
        GameObject obj = (GameObject)Instantiate(prefab.gameObject, pos, rot);
        obj.SetActive(true);

        UnitTower tower = obj.GetComponent<UnitTower>();
        tower.Build();
        builtTowers.Add(tower);
        return tower;
    }

    // A point is free again once its tower is sold (inactive or destroyed).
    bool Occupied(Vector3 pos)
    {
        foreach (UnitTower t in builtTowers)
        {
            if (t != null && t.gameObject.activeInHierarchy && Vector3.Distance(t.transform.position, pos) < gridSize * 0.5f)
                return true;
        }
        return false;
    }
}

/*
 * When an object tagged Enemy enters this trigger, its UnitCreep goes to the first AttatchUIToEdge
 * under GameMainUI2's alertSign that has no target. If every sign already has a target, nothing
 * happens.
 */
using UnityEngine;

public class AlertSignManager : MonoBehaviour
{
    AttatchUIToEdge[] signs;

    // Use this for initialization
    void Start()
    {
        signs = GameMainUI2._instance.alertSign.GetComponentsInChildren<AttatchUIToEdge>();
    }

    // Update is called once per frame
    void Update()
    {

    }


    void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Enemy")
        {
            foreach (AttatchUIToEdge aue in signs)
            {
                if (aue.target == null)
                {
                    aue.target = c.GetComponent<UnitCreep>();
                    break;
                }
            }
        }
    }
}

// Stand-in for the cloud back end's SDK: an inventory item of the logged user.
using System.Collections;

public class CBInventory
{
    public long id;
    public string name = string.Empty;
    public int quantity;
    public Hashtable customData = new Hashtable();

    /// <summary>
    /// Creates the item when it is new (id 0), else saves it -> CBManager.OnInventoryUpdated.
    /// </summary>
    public void Update()
    {
        CBManager.instance.UpdateInventory(this);
    }

    public void Remove()
    {
        CBManager.instance.RemoveInventory(this);
    }
}

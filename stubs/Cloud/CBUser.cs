// Stand-in for the cloud back end's SDK: an account as the client sees it; its requests go through CBManager.
using System.Collections;

public class CBUser
{
    public long id;
    public string username = string.Empty;
    public Hashtable customData = new Hashtable();

    /// <summary>
    /// Saves customData to the account -> CBManager.OnUpdateUser.
    /// </summary>
    public void Update()
    {
        CBManager.instance.UpdateUser(this);
    }

    public void LoadFriends()
    {
        CBManager.instance.LoadFriends(this);
    }

    public void LoadInventory()
    {
        CBManager.instance.LoadInventory(this);
    }

    public void LoadFiles()
    {
        CBManager.instance.LoadFiles(this);
    }
}

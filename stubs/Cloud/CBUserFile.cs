// Stand-in for the cloud back end's SDK: a file attached to the logged user, reachable at url.
public class CBUserFile
{
    public long id;
    public string url = string.Empty;

    public void Remove()
    {
        CBManager.instance.RemoveUserFile(this);
    }
}

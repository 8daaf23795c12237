public class MyUser : CBUser
{
    public MyUser() : base()
    {

    }
	/*   The following properties are helpers for getting values from the currentUser's CustomData object */
	
	public string FirstName {
		get {
			return GetString("FirstName");
		}
		
		set {
			customData["FirstName"] = value;
		}
	}
	
	public string LastName {
		get {
			return GetString("LastName");
		}
		
		set {
			customData["LastName"] = value;
		}
	}
	
	/// <summary>
	/// Missing or null entries read back as an empty string, never null, so callers need no null
	/// check.
	/// </summary>
	private string GetString(string key)
	{
		// This method is only used by the FirstName and LastName properties
		if(customData.ContainsKey(key) && customData[key] != null)
			return customData[key].ToString();
		
		return string.Empty;
	}
}

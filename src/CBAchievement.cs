/*
 * Holds one achievement's id, title, description, progress and finished values, read from a JSON
 * object string and exposed read-only. Progress hands an increment to CBManager.instance rather
 * than changing the local count.
 */
using System;
using System.Collections;

public class CBAchievement
{
    private long _id = 0;
    private string _title = string.Empty;
    private string _description = string.Empty;
    private int _progress = 0;
    private int _finished = 0;
	
	public CBAchievement()
	{
		
	}
	
	public CBAchievement(string jsonString)
	{
		this.fromJson(jsonString);
	}
	
    public long id {
        get
        {
            return _id;
        }
    }

    public string title {
        get
        {
            return _title;
        }
    }

    public string description {
        get
        {
            return _description;
        }
    }

    public int progress {
        get
        {
            return _progress;
        }
    }

    public int finished {
        get
        {
            return _finished;
        }
    }

    /// <summary>
    /// A null parse result, or a missing or null key, leaves the matching field at its current
    /// value, so a partial JSON updates only the fields it names.
    /// </summary>
    public void fromJson(string jsonString)
    {
        Hashtable fromData = MiniJsonExtensions.hashtableFromJson(jsonString);

        if(fromData != null)
        {
            // If the Id text is not a valid long, TryParse writes 0 into _id.
            if(fromData.ContainsKey("Id") && fromData["Id"] != null)
                long.TryParse(fromData["Id"].ToString(), out _id);

            if(fromData.ContainsKey("Title") && fromData["Title"] != null)
                _title = fromData["Title"].ToString();

            if(fromData.ContainsKey("Description") && fromData["Description"] != null)
                _description = fromData["Description"].ToString();

            // A non-numeric value such as "12a" fails the parse and leaves _progress at 0.
            if (fromData.ContainsKey("Progress") && fromData["Progress"] != null && !int.TryParse(fromData["Progress"].ToString(), out _progress))
                _progress = 0;

            if (fromData.ContainsKey("Finished") && fromData["Finished"] != null && !int.TryParse(fromData["Finished"].ToString(), out _finished))
                _finished = 0;
        }
    }

	/// <summary>
	/// Passes progress towards this achievement along to the service manager
	/// </summary>
	public void Progress(int addProgress)
    {
        CBManager.instance.AchievementProgress(this, addProgress);
    }
}

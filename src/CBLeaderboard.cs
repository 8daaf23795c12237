using System.Collections;

public class CBLeaderboard
{
    private long _id = 0;
    private string _title = string.Empty;
    private string _description = string.Empty;

	public CBLeaderboard()
	{
		
	}
	
	public CBLeaderboard(string jsonString)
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

    /// <summary>
    /// Same rules as the achievement parser: absent or null keys leave fields untouched, and a null
    /// table changes nothing.
    /// </summary>
    public void fromJson(string jsonString)
    {
        Hashtable fromData = MiniJsonExtensions.hashtableFromJson(jsonString);

        if(fromData != null)
        {
            // An Id that fails to parse becomes 0.
            if(fromData.ContainsKey("Id") && fromData["Id"] != null)
                long.TryParse(fromData["Id"].ToString(), out _id);

            if(fromData.ContainsKey("Title") && fromData["Title"] != null)
                _title = fromData["Title"].ToString();

            if(fromData.ContainsKey("Description") && fromData["Description"] != null)
                _description = fromData["Description"].ToString();
        }
    }

	/// <summary>
	/// Places a request for the highscore for a certain time interval and page number with respect to this leaderboard
	/// </summary>
	public void Highscore(CBLeaderboardInterval timeInterval, int pageNumber)
	{
		CBManager.instance.LeaderboardHighscore(this, timeInterval, pageNumber);
	}
	
	/// <summary>
	/// Places a request for a user's score for a certain time interval with respect to this leaderboard
	/// </summary>
	public void HighscoreForAccount(CBUser user, CBLeaderboardInterval timeInterval)
	{
		// The manager takes the user after the interval, the reverse of this method's parameter
		// order.
		CBManager.instance.LeaderboardHighscoreForAccount(this, timeInterval, user);
	}
	
	/// <summary>
	/// Sends this score to the server for this leaderboard
	/// </summary>
	public void Score(string score)
	{
		// The score is passed on as given, as text; nothing here checks that it is numeric.
		CBManager.instance.LeaderboardScore(this, score);
	}
}

/*
 * Holds a leaderboard entry: a rank and score kept as strings, paired with a CBUser.
 */
using System;

public class CBLeaderboardScore
{
	private string _rank; // The user's rank
	private CBUser _user; // Object containing user data
	private string _score; // Actual score

	public CBLeaderboardScore()
	{

	}
	
	public CBLeaderboardScore(string rank, CBUser user, string score)
	{
		Initialize(rank, user, score);
	}
	
	public string rank
	{
		get {
			return _rank;
		}
	}
	
	public CBUser user
	{
		get {
			return _user;
		}
	}
	
	public string score
	{
		get {
			return _score;
		}
	}
	
	/// <summary>
	/// Overwrites all three fields at once and can be called again to reuse the object.
	/// </summary>
	public void Initialize(string rank, CBUser user, string score)
	{
		this._rank = rank;
		this._user = user;
		this._score = score;
	}

}

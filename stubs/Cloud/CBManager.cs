// Stand-in for the cloud back end's SDK: the sign-in service, with its accounts kept in memory by this instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Every request is answered through its event on a later frame, as a server reply would be.
/// Leaderboards and achievements come from Resources/CloudData.txt; accounts, scores, progress,
/// friends, inventory and files live in this object, so a new CBManager starts an empty service.
/// </summary>
public class CBManager : MonoBehaviour
{
    public static CBManager instance;

    public CBUser loggedUser;

    public event Action<CBUser, string> OnCreateUser;
    public event Action<CBUser, string> OnLogin;
    public event Action OnLogout;
    public event Action<CBUser, string> OnUpdateUser;

    public event Action<CBLeaderboard, string> OnLeaderboardLoaded;
    public event Action<CBLeaderboardScore[], int, int> OnLeaderboardHighscore;
    public event Action<CBLeaderboardScore, int> OnLeaderboardHighscoreForAccount;
    public event Action<bool, string> OnLeaderboardScore;

    public event Action<CBAchievement[], string> OnAchievementsLoaded;
    public event Action<bool, string> OnAchievementProgress;

    public event Action<CBUser[]> OnFriendsLoaded;
    public event Action<bool, string> OnFriendAdded;
    public event Action<bool, string> OnFriendRemoved;

    public event Action<CBInventory[]> OnInventoryLoaded;
    public event Action<bool, string> OnInventoryUpdated;
    public event Action<bool, string> OnInventoryRemoved;

    public event Action<CBUserFile[]> OnUserFilesLoaded;
    public event Action<bool, string> OnUserFileUpdated;
    public event Action<bool, string> OnUserFileRemoved;

    private const int pageSize = 10;

    private class Account
    {
        public long id;
        public string username;
        public string password;
        public Hashtable customData = new Hashtable();
        public List<long> friends = new List<long>();
        public List<CBInventory> inventory = new List<CBInventory>();
        public List<CBUserFile> files = new List<CBUserFile>();
        public Dictionary<long, long> scores = new Dictionary<long, long>();
        public Dictionary<long, int> progress = new Dictionary<long, int>();
    }

    private List<Account> accounts = new List<Account>();
    private List<Dictionary<string, object>> leaderboards = new List<Dictionary<string, object>>();
    private List<Dictionary<string, object>> achievementList = new List<Dictionary<string, object>>();
    private long lastId;

    public bool isAuthenticated
    {
        get { return loggedUser != null; }
    }

    void Awake()
    {
        instance = this;
        TextAsset data = Resources.Load("CloudData") as TextAsset;
        if (data != null)
        {
            using (JsonDocument doc = JsonDocument.Parse(data.text))
            {
                ReadEntries(doc.RootElement, "Leaderboards", leaderboards);
                ReadEntries(doc.RootElement, "Achievements", achievementList);
            }
        }
    }

    private static void ReadEntries(JsonElement root, string key, List<Dictionary<string, object>> into)
    {
        JsonElement list;
        if (!root.TryGetProperty(key, out list))
            return;
        foreach (JsonElement e in list.EnumerateArray())
        {
            Dictionary<string, object> entry = new Dictionary<string, object>();
            entry["Id"] = e.GetProperty("Id").GetInt64();
            entry["Title"] = e.GetProperty("Title").GetString();
            entry["Description"] = e.GetProperty("Description").GetString();
            into.Add(entry);
        }
    }

    /////////////////////////////////////////
    //  Replies come one frame later
    private void Answer(Action reply)
    {
        StartCoroutine(AnswerLater(reply));
    }

    private IEnumerator AnswerLater(Action reply)
    {
        yield return null;
        reply();
    }

    private Account FindAccount(string username)
    {
        foreach (Account a in accounts)
        {
            if (a.username == username)
                return a;
        }
        return null;
    }

    private Account FindAccount(long id)
    {
        foreach (Account a in accounts)
        {
            if (a.id == id)
                return a;
        }
        return null;
    }

    private Account Logged()
    {
        return loggedUser == null ? null : FindAccount(loggedUser.id);
    }

    private static T MakeUser<T>(Account a) where T : CBUser, new()
    {
        T user = new T();
        user.id = a.id;
        user.username = a.username;
        user.customData = new Hashtable(a.customData);
        return user;
    }

    /////////////////////////////////////////
    //  Users
    public void CreateUser(string username, string password, string email)
    {
        CreateUser<CBUser>(username, password, email, new Hashtable());
    }

    /// <summary>
    /// A new account signs in at once; a taken username is refused.
    /// </summary>
    public void CreateUser<T>(string username, string password, string email, Hashtable customData) where T : CBUser, new()
    {
        Answer(() =>
        {
            if (FindAccount(username) != null)
            {
                if (OnCreateUser != null)
                    OnCreateUser(null, "Username " + username + " already exists");
                return;
            }
            Account a = new Account();
            a.id = ++lastId;
            a.username = username;
            a.password = password;
            a.customData = new Hashtable(customData);
            accounts.Add(a);
            loggedUser = MakeUser<T>(a);
            if (OnCreateUser != null)
                OnCreateUser(loggedUser, null);
        });
    }

    public void Login<T>(string username, string password) where T : CBUser, new()
    {
        Answer(() =>
        {
            Account a = FindAccount(username);
            if (a == null || a.password != password)
            {
                if (OnLogin != null)
                    OnLogin(null, "Invalid username or password");
                return;
            }
            loggedUser = MakeUser<T>(a);
            if (OnLogin != null)
                OnLogin(loggedUser, null);
        });
    }

    public void Logout()
    {
        Answer(() =>
        {
            loggedUser = null;
            if (OnLogout != null)
                OnLogout();
        });
    }

    public void UpdateUser(CBUser user)
    {
        Hashtable data = new Hashtable(user.customData);
        Answer(() =>
        {
            Account a = FindAccount(user.id);
            if (a == null)
            {
                if (OnUpdateUser != null)
                    OnUpdateUser(null, "User not found");
                return;
            }
            a.customData = data;
            if (OnUpdateUser != null)
                OnUpdateUser(user, null);
        });
    }

    /////////////////////////////////////////
    //  Leaderboards
    public void LoadLeaderboard(long id)
    {
        Answer(() =>
        {
            foreach (Dictionary<string, object> entry in leaderboards)
            {
                if ((long)entry["Id"] == id)
                {
                    if (OnLeaderboardLoaded != null)
                        OnLeaderboardLoaded(new CBLeaderboard(JsonSerializer.Serialize(entry)), null);
                    return;
                }
            }
            if (OnLeaderboardLoaded != null)
                OnLeaderboardLoaded(null, "Leaderboard " + id + " not found");
        });
    }

    /// <summary>
    /// Accounts with a score on the board, best (highest) first; ties keep the older account first.
    /// </summary>
    private List<Account> Ranking(long leaderboardId)
    {
        List<Account> ranked = new List<Account>();
        foreach (Account a in accounts)
        {
            if (a.scores.ContainsKey(leaderboardId))
                ranked.Add(a);
        }
        ranked.Sort((x, y) => x.scores[leaderboardId] != y.scores[leaderboardId] ? y.scores[leaderboardId].CompareTo(x.scores[leaderboardId]) : x.id.CompareTo(y.id));
        return ranked;
    }

    private CBLeaderboardScore MakeScore(List<Account> ranked, int index, long leaderboardId)
    {
        Account a = ranked[index];
        return new CBLeaderboardScore((index + 1).ToString(), MakeUser<CBUser>(a), a.scores[leaderboardId].ToString());
    }

    public void LeaderboardHighscore(CBLeaderboard lb, CBLeaderboardInterval interval, int page)
    {
        Answer(() =>
        {
            List<Account> ranked = Ranking(lb.id);
            List<CBLeaderboardScore> scores = new List<CBLeaderboardScore>();
            for (int i = (page - 1) * pageSize; i >= 0 && i < ranked.Count && i < page * pageSize; i++)
                scores.Add(MakeScore(ranked, i, lb.id));
            if (OnLeaderboardHighscore != null)
                OnLeaderboardHighscore(scores.ToArray(), ranked.Count, (ranked.Count + pageSize - 1) / pageSize);
        });
    }

    /// <summary>
    /// A user without a score gets a score with empty rank and value, on page 0.
    /// </summary>
    public void LeaderboardHighscoreForAccount(CBLeaderboard lb, CBLeaderboardInterval interval, CBUser user)
    {
        Answer(() =>
        {
            List<Account> ranked = Ranking(lb.id);
            CBLeaderboardScore score = new CBLeaderboardScore(string.Empty, user, string.Empty);
            int page = 0;
            for (int i = 0; user != null && i < ranked.Count; i++)
            {
                if (ranked[i].id == user.id)
                {
                    score = MakeScore(ranked, i, lb.id);
                    page = i / pageSize + 1;
                }
            }
            if (OnLeaderboardHighscoreForAccount != null)
                OnLeaderboardHighscoreForAccount(score, page);
        });
    }

    /// <summary>
    /// The logged user's score on the board; a lower score than the one kept is ignored.
    /// </summary>
    public void LeaderboardScore(CBLeaderboard lb, string score)
    {
        Answer(() =>
        {
            Account a = Logged();
            long value;
            string error = null;
            if (a == null)
                error = "User not logged in";
            else if (!long.TryParse(score, out value))
                error = "Score is not valid";
            else if (!a.scores.ContainsKey(lb.id) || a.scores[lb.id] < value)
                a.scores[lb.id] = value;
            if (OnLeaderboardScore != null)
                OnLeaderboardScore(error == null, error);
        });
    }

    /////////////////////////////////////////
    //  Achievements
    /// <summary>
    /// The logged user's achievements: Progress is a percentage, Finished is 1 once it reaches 100.
    /// </summary>
    public void LoadAchievements()
    {
        Answer(() =>
        {
            Account a = Logged();
            List<CBAchievement> list = new List<CBAchievement>();
            if (a != null)
            {
                foreach (Dictionary<string, object> entry in achievementList)
                {
                    Dictionary<string, object> json = new Dictionary<string, object>(entry);
                    int progress = 0;
                    a.progress.TryGetValue((long)entry["Id"], out progress);
                    json["Progress"] = progress;
                    json["Finished"] = progress >= 100 ? 1 : 0;
                    list.Add(new CBAchievement(JsonSerializer.Serialize(json)));
                }
            }
            if (OnAchievementsLoaded != null)
                OnAchievementsLoaded(list.ToArray(), a == null ? "User not logged in" : null);
        });
    }

    public void AchievementProgress(CBAchievement achievement, int addProgress)
    {
        Answer(() =>
        {
            Account a = Logged();
            if (a == null)
            {
                if (OnAchievementProgress != null)
                    OnAchievementProgress(false, "User not logged in");
                return;
            }
            int progress = 0;
            a.progress.TryGetValue(achievement.id, out progress);
            a.progress[achievement.id] = Math.Min(100, progress + addProgress);
            if (OnAchievementProgress != null)
                OnAchievementProgress(true, null);
        });
    }

    /////////////////////////////////////////
    //  Friends
    public void AddFriend(string username)
    {
        Answer(() =>
        {
            Account a = Logged();
            Account friend = FindAccount(username);
            string error = null;
            if (a == null)
                error = "User not logged in";
            else if (friend == null)
                error = "User " + username + " not found";
            else if (!a.friends.Contains(friend.id))
                a.friends.Add(friend.id);
            if (OnFriendAdded != null)
                OnFriendAdded(error == null, error);
        });
    }

    public void RemoveFriend(string username)
    {
        Answer(() =>
        {
            Account a = Logged();
            Account friend = FindAccount(username);
            string error = null;
            if (a == null)
                error = "User not logged in";
            else if (friend == null || !a.friends.Remove(friend.id))
                error = "User " + username + " is not a friend";
            if (OnFriendRemoved != null)
                OnFriendRemoved(error == null, error);
        });
    }

    public void LoadFriends(CBUser user)
    {
        Answer(() =>
        {
            Account a = FindAccount(user.id);
            List<CBUser> friends = new List<CBUser>();
            if (a != null)
            {
                foreach (long id in a.friends)
                    friends.Add(MakeUser<CBUser>(FindAccount(id)));
            }
            if (OnFriendsLoaded != null)
                OnFriendsLoaded(friends.ToArray());
        });
    }

    /////////////////////////////////////////
    //  Inventory
    private static CBInventory CopyItem(CBInventory item)
    {
        CBInventory copy = new CBInventory();
        copy.id = item.id;
        copy.name = item.name;
        copy.quantity = item.quantity;
        copy.customData = new Hashtable(item.customData);
        return copy;
    }

    public void UpdateInventory(CBInventory item)
    {
        CBInventory sent = CopyItem(item);
        Answer(() =>
        {
            Account a = Logged();
            string error = null;
            if (a == null)
                error = "User not logged in";
            else if (sent.id == 0)
            {
                item.id = sent.id = ++lastId;
                a.inventory.Add(sent);
            }
            else
            {
                int index = a.inventory.FindIndex(x => x.id == sent.id);
                if (index < 0)
                    error = "Item not found";
                else
                    a.inventory[index] = sent;
            }
            if (OnInventoryUpdated != null)
                OnInventoryUpdated(error == null, error);
        });
    }

    public void RemoveInventory(CBInventory item)
    {
        Answer(() =>
        {
            Account a = Logged();
            string error = null;
            if (a == null)
                error = "User not logged in";
            else if (a.inventory.RemoveAll(x => x.id == item.id) == 0)
                error = "Item not found";
            if (OnInventoryRemoved != null)
                OnInventoryRemoved(error == null, error);
        });
    }

    public void LoadInventory(CBUser user)
    {
        Answer(() =>
        {
            Account a = FindAccount(user.id);
            List<CBInventory> items = new List<CBInventory>();
            if (a != null)
            {
                foreach (CBInventory item in a.inventory)
                    items.Add(CopyItem(item));
            }
            if (OnInventoryLoaded != null)
                OnInventoryLoaded(items.ToArray());
        });
    }

    /////////////////////////////////////////
    //  User files
    /// <summary>
    /// No screen is read off the engine: the capture is a 1x1 white PNG.
    /// </summary>
    public byte[] CaptureScreenShot()
    {
        return new byte[]
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
            0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0xFF, 0xFF, 0x3F,
            0x00, 0x05, 0xFE, 0x02, 0xFE, 0x0D, 0xEF, 0x46, 0xB8, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
            0x44, 0xAE, 0x42, 0x60, 0x82
        };
    }

    /// <summary>
    /// The data is written to persistentDataPath/cloud/username/id.png and the file's url points there.
    /// </summary>
    public void UpdateUserFile(CBUserFile file, byte[] data)
    {
        Answer(() =>
        {
            Account a = Logged();
            if (a == null)
            {
                if (OnUserFileUpdated != null)
                    OnUserFileUpdated(false, "User not logged in");
                return;
            }
            CBUserFile stored = a.files.Find(x => x.id == file.id);
            if (stored == null)
            {
                stored = new CBUserFile();
                stored.id = ++lastId;
                a.files.Add(stored);
            }
            string path = Path.Combine(Application.persistentDataPath, "cloud", a.username, stored.id + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            stored.url = new Uri(Path.GetFullPath(path)).AbsoluteUri;
            file.id = stored.id;
            file.url = stored.url;
            if (OnUserFileUpdated != null)
                OnUserFileUpdated(true, null);
        });
    }

    public void RemoveUserFile(CBUserFile file)
    {
        Answer(() =>
        {
            Account a = Logged();
            string error = null;
            if (a == null)
                error = "User not logged in";
            else if (a.files.RemoveAll(x => x.id == file.id) == 0)
                error = "File not found";
            else
                File.Delete(new Uri(file.url).LocalPath);
            if (OnUserFileRemoved != null)
                OnUserFileRemoved(error == null, error);
        });
    }

    public void LoadFiles(CBUser user)
    {
        Answer(() =>
        {
            Account a = FindAccount(user.id);
            List<CBUserFile> files = new List<CBUserFile>();
            if (a != null)
            {
                foreach (CBUserFile f in a.files)
                {
                    CBUserFile copy = new CBUserFile();
                    copy.id = f.id;
                    copy.url = f.url;
                    files.Add(copy);
                }
            }
            if (OnUserFilesLoaded != null)
                OnUserFilesLoaded(files.ToArray());
        });
    }
}

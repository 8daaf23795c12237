/*
 * Runs a Unity immediate-mode GUI window that drives a backend client (CBManager) through account
 * creation and login, user custom data, leaderboards, achievements, friends, inventory items and
 * uploaded user files. Each button sets busy and starts a request, either on CBManager or on an
 * object it returned. The result comes back through the CBManager events subscribed in OnEnable,
 * and the matching handler writes textLog or caches an array, then clears busy. Some handlers
 * chain another request before clearing busy: a saved score reloads the highscores, and a friend,
 * inventory or file change reloads its list. Logging out drops every cached array, so each tab
 * reloads its data for the next user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Needs a CBManager in the scene when it is enabled, because OnEnable looks one up and subscribes
/// to it straight away.
/// </summary>
public class DemoGUI : MonoBehaviour
{
    /// <summary>
    /// Tabs across the top of the window; DoWindow draws the form for currentView, which starts at
    /// UserCreate because that is the first member.
    /// </summary>
    private enum eTabView
    {
        UserCreate,
        UserLogin,
        CustomData,
        Leaderboard,
        Achievements,
        Friends,
        Inventory,
        UserFiles
    }
    /// <summary>
    /// Screen rectangle of the window; OnGUI stores back the rectangle that GUI.Window returns each
    /// frame.
    /// </summary>
    private Rect window;
    private eTabView currentView;

    /// <summary>
    /// When null, the Leaderboard tab shows the id entry form; otherwise it shows the score form.
    /// OnLeaderboardLoaded sets it, and logout or the Change Leaderboard button clears it.
    /// </summary>
    private CBLeaderboard leaderboard;
    private CBLeaderboardScore leaderboardMyScore;
    private int leaderboardMyPage;

    /// <summary>
    /// Cached results per tab, where null means not loaded. The tab buttons only request data while
    /// the matching field is null, so data is fetched once per login.
    /// </summary>
    private CBAchievement[] achievements;
    private CBUser[] friends;
    private CBInventory[] inventoryItems;
    private CBUserFile[] userFiles;
    /// <summary>
    /// While true, DoWindow hides every control and shows only a wait label, so no second request
    /// can start. Buttons set it before a request and the event handlers clear it.
    /// </summary>
    private bool busy;
    /// <summary>
    /// Text shown under RESULT LOG; DisplayLog draws it in red when it starts with "ERROR: ".
    /// </summary>
    private string textLog = string.Empty;

    /// <summary>
    /// Form inputs kept between frames, because each IMGUI TextField returns the edited text, which
    /// must be stored and passed back on the next frame.
    /// </summary>
    private string createUsername = string.Empty;
    private string createPassword = string.Empty;
    private string createEmail = string.Empty;
    private string createFirstName = string.Empty;
    private string createLastName = string.Empty;
    /// <summary>
    /// Each validation message is drawn in red beside its form's button whenever it is non-empty.
    /// </summary>
    private string createError = string.Empty;

    private string loginUsername = string.Empty;
    private string loginPassword = string.Empty;
    private string loginError = string.Empty;

    private string customDataKey = string.Empty;
    private string customDataValue = string.Empty;
    private string customDataError = string.Empty;

    private string leaderboardId = string.Empty;
    private string leaderboardScore = string.Empty;
    private string leaderboardError = string.Empty;

    private string achievementId = string.Empty;
    private string achievementProgress = string.Empty;
    private string achievementError = string.Empty;

    private string friendName = string.Empty;
    private string friendError = string.Empty;

    private string inventoryName = string.Empty;
    private string inventoryQuantity = string.Empty;
    private string inventoryCustomKey = string.Empty;
    private string inventoryCustomValue = string.Empty;
    private string inventoryError = string.Empty;

    private string userFilesError = string.Empty;

    void Start()
    {
        // Centres a 700x400 window using integer division; on a 1920x1080 screen x = (1920-700)/2
        // = 610 and y = (1080-400)/2 = 340.
        window = new Rect((Screen.width - 700) / 2, (Screen.height - 400) / 2, 700, 400);
    }

    void OnEnable()
    {
        // Finds the active CBManager by type; OnDisable later removes the same handlers through
        // CBManager.instance.
        CBManager cache = (CBManager)FindObjectOfType(typeof(CBManager));

        // Each CBManager event is routed to the handler of the same topic below; OnDisable must
        // remove every handler added here.
        cache.OnCreateUser += OnUserCreate;
        cache.OnLogin += OnUserLogin;
        cache.OnLogout += OnUserLogout;
        cache.OnUpdateUser += OnUserUpdate;

        cache.OnLeaderboardLoaded += OnLeaderboardLoaded;
        cache.OnLeaderboardHighscore += OnLeaderboardHighscore;
        cache.OnLeaderboardScore += OnLeaderboardScore;
        cache.OnLeaderboardHighscoreForAccount += OnLeaderboardHighscoreForAccount;

        cache.OnAchievementsLoaded += OnAchievementsLoaded;
        cache.OnAchievementProgress += OnAchievementProgress;

        cache.OnFriendsLoaded += OnFriendsLoaded;
        cache.OnFriendAdded += OnFriendAdded;
        cache.OnFriendRemoved += OnFriendRemoved;

        cache.OnInventoryLoaded += OnInventoryLoaded;
        cache.OnInventoryUpdated += OnInventoryUpdated;
        cache.OnInventoryRemoved += OnInventoryRemoved;

        cache.OnUserFilesLoaded += OnUserFilesLoaded;
        cache.OnUserFileUpdated += OnUserFileUpdated;
        cache.OnUserFileRemoved += OnUserFileRemoved;
    }

    void OnDisable()
    {
        // Removes exactly the handlers added in OnEnable, so the manager stops calling this
        // component once it is disabled.
        CBManager.instance.OnCreateUser -= OnUserCreate;
        CBManager.instance.OnLogin -= OnUserLogin;
        CBManager.instance.OnLogout -= OnUserLogout;
        CBManager.instance.OnUpdateUser -= OnUserUpdate;

        CBManager.instance.OnLeaderboardLoaded -= OnLeaderboardLoaded;
        CBManager.instance.OnLeaderboardHighscore -= OnLeaderboardHighscore;
        CBManager.instance.OnLeaderboardScore -= OnLeaderboardScore;
        CBManager.instance.OnLeaderboardHighscoreForAccount -= OnLeaderboardHighscoreForAccount;

        CBManager.instance.OnAchievementsLoaded -= OnAchievementsLoaded;
        CBManager.instance.OnAchievementProgress -= OnAchievementProgress;

        CBManager.instance.OnFriendsLoaded -= OnFriendsLoaded;
        CBManager.instance.OnFriendAdded -= OnFriendAdded;
        CBManager.instance.OnFriendRemoved -= OnFriendRemoved;

        CBManager.instance.OnInventoryLoaded -= OnInventoryLoaded;
        CBManager.instance.OnInventoryUpdated -= OnInventoryUpdated;
        CBManager.instance.OnInventoryRemoved -= OnInventoryRemoved;

        CBManager.instance.OnUserFilesLoaded -= OnUserFilesLoaded;
        CBManager.instance.OnUserFileUpdated -= OnUserFileUpdated;
        CBManager.instance.OnUserFileRemoved -= OnUserFileRemoved;
    }

    /////////////////////////////////////////
    //  OnUserCreate
    private void OnUserCreate(CBUser user, string error)
    {
        // The manager passes either a user, or null together with an error message that is shown
        // with the "ERROR: " prefix.
        Debug.LogWarning("*** User created ***");
        if (user != null)
            textLog = "User created" + DisplayLogUser(user);
        else
            textLog = "ERROR: " + error;
        // Clearing busy makes the tab bar and forms reappear on the next OnGUI pass.
        busy = false;
    }

    /////////////////////////////////////////
    //  OnUserLogin
    private void OnUserLogin(CBUser user, string error)
    {
        Debug.LogWarning("*** User logged in ***");
        if (user != null)
            textLog = "User logged in" + DisplayLogUser(user);
        else
            textLog = "ERROR: " + error;
        busy = false;
    }

    /////////////////////////////////////////
    //  OnUserLogout
    private void OnUserLogout()
    {
        // Drops every cached list so the next user's tab clicks load fresh data; textLog and busy
        // are left as they are.
        leaderboard = null;
        achievements = null;
        friends = null;
        inventoryItems = null;
        userFiles = null;
    }

    /////////////////////////////////////////
    //  OnUserUpdate
    private void OnUserUpdate(CBUser user, string error)
    {
        Debug.LogWarning("*** User updated ***");
        if (user != null)
            textLog = "User updated" + DisplayLogUser(user);
        else
            textLog = "ERROR: " + error;
        busy = false;
    }

    /////////////////////////////////////////
    //  OnLeaderboardLoaded
    private void OnLeaderboardLoaded(CBLeaderboard leaderboard, string error)
    {
        // The field is assigned even when the load fails, so a failed load keeps the Leaderboard
        // tab on the id form.
        Debug.LogWarning("*** Leaderboard " + (leaderboard == null ? "not " : string.Empty) + "loaded ***");
        this.leaderboard = leaderboard;
        if (leaderboard != null)
            leaderboard.Highscore(CBLeaderboardInterval.Total, 1);
        else
        {
            textLog = "ERROR: " + error;
            busy = false;
        }
    }

    /////////////////////////////////////////
    //  OnLeaderboardHighscore
    private void OnLeaderboardHighscore(CBLeaderboardScore[] scores, int count, int pagesCount)
    {
        Debug.LogWarning("*** Leaderboard Highscore: " + scores.Length + "/" + count + " ***");
        // Rebuilds the log with one line per score in the form "rank) username = score", for
        // example "1) player1 = 50\n2) player2 = 40".
        textLog = string.Empty;
        foreach (CBLeaderboardScore score in scores)
        {
            textLog += (textLog == string.Empty ? string.Empty : "\n") + score.rank + ") " + score.user.username + " = " + score.score;
        }
        // busy is cleared before the request for the logged user's own score, so that score is
        // appended to the log whenever it arrives.
        busy = false;

        leaderboard.HighscoreForAccount(CBManager.instance.loggedUser, CBLeaderboardInterval.Total);
    }

    /////////////////////////////////////////
    //  OnLeaderboardHighscoreForAccount
    private void OnLeaderboardHighscoreForAccount(CBLeaderboardScore score, int page)
    {
        Debug.LogWarning("*** Leaderboard Highscore for Account: #" + score.rank + " - " + score.score + " ***");
        // Appends the user's own entry after a blank line; rank 3 with score 120 adds "\n\nMy
        // score: 3) 120".
        textLog += (textLog == string.Empty ? string.Empty : "\n\n") + "My score: " + score.rank + ") " + score.score;
        busy = false;
    }

    /////////////////////////////////////////
    //  OnLeaderboardScore
    private void OnLeaderboardScore(bool success, string error)
    {
        Debug.LogWarning("*** Leaderboard score saved: " + success + " ***");
        // On failure the chain stops here and busy is cleared. On success the highscores reload,
        // which in turn fetches the user's own score.
        if (!success)
        {
            textLog = "ERROR: " + error;
            busy = false;
            return;
        }
        leaderboard.Highscore(CBLeaderboardInterval.Total, 1);
    }

    /////////////////////////////////////////
    //  OnAchievementsLoaded
    private void OnAchievementsLoaded(CBAchievement[] achievements, string error)
    {
        // Caches the list so DisplayAchievements can find an achievement by id, and logs each one
        // as "id - title: progress/finished".
        Debug.LogWarning("*** Achievements loaded: " + achievements.Length + " ***");
        this.achievements = achievements;
        textLog = string.Empty;
        foreach (CBAchievement achievement in achievements)
        {
            textLog += (textLog == string.Empty ? string.Empty : "\n") + achievement.id + " - " + achievement.title + ": " + achievement.progress + "/" + achievement.finished;
        }
        busy = false;
    }

    /////////////////////////////////////////
    //  OnAchievementProgress
    private void OnAchievementProgress(bool success, string error)
    {
        Debug.LogWarning("*** Achievement progress saved: " + success + " ***");
        if (!success)
        {
            textLog = "ERROR: " + error;
            busy = false;
            return;
        }
        // After a successful save all achievements are reloaded; OnAchievementsLoaded then
        // rewrites the log and clears busy.
        CBManager.instance.LoadAchievements();
    }

    /////////////////////////////////////////
    //  OnFriendsLoaded
    private void OnFriendsLoaded(CBUser[] users)
    {
        Debug.LogWarning("*** Friends loaded: " + users.Length + " ***");
        // Caches the friend list and writes one username per log line.
        friends = users;
        textLog = string.Empty;
        foreach (CBUser user in friends)
        {
            textLog += (textLog == string.Empty ? string.Empty : "\n") + user.username;
        }
        busy = false;
    }

    /////////////////////////////////////////
    //  OnFriendAdded
    private void OnFriendAdded(bool success, string error)
    {
        Debug.LogWarning("*** Friend added: " + success + " ***");
        // The error is stored only when the call failed and a message was given. The list reloads
        // either way, and OnFriendsLoaded, not this handler, clears busy.
        if (!success && !string.IsNullOrEmpty(error))
        {
            friendError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadFriends();
    }

    /////////////////////////////////////////
    //  OnFriendRemoved
    private void OnFriendRemoved(bool success, string error)
    {
        Debug.LogWarning("*** Friend removed: " + success + " ***");
        if (!success && !string.IsNullOrEmpty(error))
        {
            friendError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadFriends();
    }

    /////////////////////////////////////////
    //  OnInventoryLoaded
    private void OnInventoryLoaded(CBInventory[] items)
    {
        Debug.LogWarning("*** Inventory items loaded: " + items.Length + " ***");
        // The items are not written to the log; DisplayInventory draws them as editable rows.
        inventoryItems = items;
        busy = false;
    }

    /////////////////////////////////////////
    //  OnInventoryUpdated
    private void OnInventoryUpdated(bool success, string error)
    {
        Debug.LogWarning("*** Inventory item updated: " + success + " ***");
        // Same pattern as the friend handlers: record any error, then reload the inventory, which
        // clears busy through OnInventoryLoaded.
        if (!success && !string.IsNullOrEmpty(error))
        {
            inventoryError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadInventory();
    }

    /////////////////////////////////////////
    //  OnInventoryRemoved
    private void OnInventoryRemoved(bool success, string error)
    {
        Debug.LogWarning("*** Inventory item removed: " + success + " ***");
        if (!success && !string.IsNullOrEmpty(error))
        {
            inventoryError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadInventory();
    }

    /////////////////////////////////////////
    //  OnUserFilesLoaded
    private void OnUserFilesLoaded(CBUserFile[] files)
    {
        // DisplayUserFiles lists the cached files by URL.
        Debug.LogWarning("*** User files loaded: " + files.Length + " ***");
        userFiles = files;
        busy = false;
    }

    /////////////////////////////////////////
    //  OnUserFileUpdated
    private void OnUserFileUpdated(bool success, string error)
    {
        // Reloads the file list; OnUserFilesLoaded clears busy.
        Debug.LogWarning("*** User file updated: " + success + " ***");
        if (!success && !string.IsNullOrEmpty(error))
        {
            userFilesError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadFiles();
    }

    /////////////////////////////////////////
    //  OnUserFileRemoved
    private void OnUserFileRemoved(bool success, string error)
    {
        Debug.LogWarning("*** User file removed: " + success + " ***");
        if (!success && !string.IsNullOrEmpty(error))
        {
            userFilesError = error;
            Debug.LogError(error);
        }
        CBManager.instance.loggedUser.LoadFiles();
    }

    /////////////////////////////////////////
    //  OnGUI
    void OnGUI()
    {
        // GUI.Window with id 0 calls DoWindow to draw the contents, and the returned rectangle is
        // kept for the next frame.
        window = GUI.Window(0, window, DoWindow, "COMBU DEMO");
    }

    void DoWindow(int windowId)
    {
        GUILayout.BeginVertical();

        // While a request is pending only the wait label is drawn; the tab bar, the forms and the
        // log all stay hidden.
        if (busy)
        {
            GUILayout.Space(10);
            GUILayout.Label("Please wait...");
        }
        else
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Create User"))
            {
                currentView = eTabView.UserCreate;
                textLog = string.Empty;
            }
            if (GUILayout.Button("Login User"))
            {
                currentView = eTabView.UserLogin;
                textLog = string.Empty;
            }
            // When logged in, switching to Custom Data fills the log with the current user's id,
            // username and custom data.
            if (GUILayout.Button("Custom Data"))
            {
                currentView = eTabView.CustomData;
                if (CBManager.instance.isAuthenticated)
                {
                    textLog = DisplayLogUser(CBManager.instance.loggedUser);
                }
                else
                {
                    textLog = string.Empty;
                }
            }
            if (GUILayout.Button("Leaderboard"))
            {
                currentView = eTabView.Leaderboard;
                textLog = string.Empty;
                // Unlike the other tabs, this one reloads the highscores on every click once a
                // leaderboard is loaded.
                if (leaderboard != null)
                {
                    busy = true;
                    leaderboard.Highscore(CBLeaderboardInterval.Total, 1);
                }
            }
            if (GUILayout.Button("Achievements"))
            {
                currentView = eTabView.Achievements;
                textLog = string.Empty;
                // Loads only when nothing is cached; the cache lasts until logout clears it.
                if (CBManager.instance.isAuthenticated && achievements == null)
                {
                    busy = true;
                    CBManager.instance.LoadAchievements();
                }
            }
            if (GUILayout.Button("Friends"))
            {
                currentView = eTabView.Friends;
                textLog = string.Empty;
                if (CBManager.instance.isAuthenticated && friends == null)
                {
                    busy = true;
                    CBManager.instance.loggedUser.LoadFriends();
                }
            }
            if (GUILayout.Button("Inventory"))
            {
                currentView = eTabView.Inventory;
                textLog = string.Empty;
                if (CBManager.instance.isAuthenticated && inventoryItems == null)
                {
                    busy = true;
                    CBManager.instance.loggedUser.LoadInventory();
                }
            }
            if (GUILayout.Button("User Files"))
            {
                currentView = eTabView.UserFiles;
                textLog = string.Empty;
                if (CBManager.instance.isAuthenticated && userFiles == null)
                {
                    busy = true;
                    CBManager.instance.loggedUser.LoadFiles();
                }
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(10);

            // Draws the form for the selected tab between the tab bar and the result log.
            switch (currentView)
            {
                case eTabView.UserCreate:
                    DisplayCreateUser();
                    break;

                case eTabView.UserLogin:
                    DisplayLoginUser();
                    break;

                case eTabView.CustomData:
                    DisplayCustomData();
                    break;

                case eTabView.Leaderboard:
                    DisplayLeaderboard();
                    break;

                case eTabView.Achievements:
                    DisplayAchievements();
                    break;

                case eTabView.Friends:
                    DisplayFriends();
                    break;

                case eTabView.Inventory:
                    DisplayInventory();
                    break;

                case eTabView.UserFiles:
                    DisplayUserFiles();
                    break;
            }
            GUILayout.Space(10);
            DisplayLog();
        }

        GUILayout.EndVertical();
    }

    /////////////////////////////////////////
    //  DISPLAY
    /////////////////////////////////////////
    private void DisplayCreateUser()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("CREATE NEW USER");
        GUI.color = Color.white;

        // A logged-in user only gets a Logout button here; OnUserLogout then clears the cached
        // data.
        if (CBManager.instance.isAuthenticated)
        {
            if (GUILayout.Button("Logout"))
            {
                CBManager.instance.Logout();
            }
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Username:", GUILayout.Width(80));
            createUsername = GUILayout.TextField(createUsername);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Password:", GUILayout.Width(80));
            createPassword = GUILayout.PasswordField(createPassword, '*');
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Email:", GUILayout.Width(80));
            createEmail = GUILayout.TextField(createEmail);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("First Name:", GUILayout.Width(80));
            createFirstName = GUILayout.TextField(createFirstName);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Last Name:", GUILayout.Width(80));
            createLastName = GUILayout.TextField(createLastName);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(createError))
            {
                GUI.color = Color.red;
                GUILayout.Label(createError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Create"))
            {
                // Only username and password are required; email and names may be empty.
                if (string.IsNullOrEmpty(createUsername) || string.IsNullOrEmpty(createPassword))
                {
                    createError = "Enter Username and Password";
                }
                else
                {
                    busy = true;
                    textLog = string.Empty;
                    // The first and last names are sent as custom data under the keys "FirstName"
                    // and "LastName". The user is created as MyUser, which is the type the login
                    // tab later casts the logged user to.
                    Hashtable customData = new Hashtable();
                    customData["FirstName"] = createFirstName;
                    customData["LastName"] = createLastName;
                    CBManager.instance.CreateUser<MyUser>(createUsername, createPassword, createEmail, customData);
                }
            }
            GUILayout.EndHorizontal();
        }
    }

    private void DisplayLoginUser()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("LOGIN EXISTING USER");
        GUI.color = Color.white;

        if (CBManager.instance.isAuthenticated)
        {
            // Both CreateUser and Login pass MyUser as the type argument, which is why the logged
            // user is read as MyUser here.
            MyUser user = CBManager.instance.loggedUser as MyUser;
            GUILayout.Label(user.FirstName + " " + user.LastName);
            if (GUILayout.Button("Logout"))
            {
                CBManager.instance.Logout();
            }
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Username:", GUILayout.Width(80));
            loginUsername = GUILayout.TextField(loginUsername);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Password:", GUILayout.Width(80));
            loginPassword = GUILayout.PasswordField(loginPassword, '*');
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(loginError))
            {
                GUI.color = Color.red;
                GUILayout.Label(loginError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Login"))
            {
                if (string.IsNullOrEmpty(loginUsername) || string.IsNullOrEmpty(loginPassword))
                {
                    loginError = "Enter Username and Password";
                }
                else
                {
                    busy = true;
                    textLog = string.Empty;
                    // Login is done with MyUser as the type argument; the result arrives in
                    // OnUserLogin, which writes the log and clears busy.
                    CBManager.instance.Login<MyUser>(loginUsername, loginPassword);
                }
            }
            GUILayout.EndHorizontal();
        }
    }

    private void DisplayCustomData()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("USER CUSTOM DATA");
        GUI.color = Color.white;

        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Data Key:", GUILayout.Width(80));
            customDataKey = GUILayout.TextField(customDataKey);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Data Value:", GUILayout.Width(80));
            customDataValue = GUILayout.TextField(customDataValue);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(customDataError))
            {
                GUI.color = Color.red;
                GUILayout.Label(customDataError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Save"))
            {
                // Only the key is required, so an empty value is stored as an empty string.
                if (string.IsNullOrEmpty(customDataKey))
                {
                    customDataError = "Enter the Data Key";
                }
                else
                {
                    busy = true;
                    textLog = string.Empty;
                    // Writes the pair into the logged user's custom data, replacing any value
                    // under the same key, then sends it with Update; OnUserUpdate logs the result
                    // and clears busy.
                    CBManager.instance.loggedUser.customData[customDataKey] = customDataValue;
                    CBManager.instance.loggedUser.Update();
                }
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }

    private void DisplayLog()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("RESULT LOG");
        GUI.color = Color.white;
        // Only an exact "ERROR: " prefix, as written by the handlers, turns the log red.
        bool isError = textLog.StartsWith("ERROR: ");
        if (isError)
        {
            GUI.color = Color.red;
        }
        GUILayout.Label(textLog);
        if (isError)
        {
            GUI.color = Color.white;
        }
    }

    private string DisplayLogUser(CBUser user)
    {
        // Every line starts with a newline so the caller's heading stays on its own line, as in
        // "User created\n- Id: 5\n- Username: player1\n- [CUSTOM] FirstName: Ann".
        string res = string.Empty;
        res += "\n- Id: " + user.id;
        res += "\n- Username: " + user.username;
        foreach (string key in user.customData.Keys)
        {
            res += "\n- [CUSTOM] " + key + ": " + user.customData[key].ToString();
        }
        return res;
    }

    private void DisplayLeaderboard()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("LEADERBOARD");
        GUI.color = Color.white;

        if (CBManager.instance.isAuthenticated)
        {
            if (leaderboard == null)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Id Leaderboard:", GUILayout.Width(80));
                leaderboardId = GUILayout.TextField(leaderboardId);
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (!string.IsNullOrEmpty(leaderboardError))
                {
                    GUI.color = Color.red;
                    GUILayout.Label(leaderboardError);
                    GUI.color = Color.white;
                }
                if (GUILayout.Button("Load"))
                {
                    long id = 0;
                    // Empty or non-numeric text, or a number outside the long range, fails to
                    // parse and only sets the error. A valid id starts the load, save and
                    // highscore chain that begins in OnLeaderboardLoaded.
                    if (!long.TryParse(leaderboardId, out id))
                    {
                        leaderboardError = "Leaderboard Id is not valid";
                    }
                    else
                    {
                        busy = true;
                        textLog = string.Empty;
                        CBManager.instance.LoadLeaderboard(id);
                    }
                }
                GUILayout.EndHorizontal();
            }
            else if (leaderboard != null)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Leaderboard: " + leaderboard.title);
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Change Leaderboard"))
                {
                    // Only clears the field, so the next frame shows the id form again; no request
                    // is sent.
                    leaderboard = null;
                }
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.Label("Score Value:", GUILayout.Width(80));
                leaderboardScore = GUILayout.TextField(leaderboardScore);
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (!string.IsNullOrEmpty(leaderboardError))
                {
                    GUI.color = Color.red;
                    GUILayout.Label(leaderboardError);
                    GUI.color = Color.white;
                }
                if (GUILayout.Button("Save"))
                {
                    busy = true;
                    textLog = string.Empty;
                    // The score text is passed through unparsed; OnLeaderboardScore reports a
                    // failure or reloads the highscores.
                    leaderboard.Score(leaderboardScore);
                }
                GUILayout.EndHorizontal();
            }
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }

    private void DisplayAchievements()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("ACHIEVEMENTS");
        GUI.color = Color.white;

        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Id Achievement:", GUILayout.Width(80));
            achievementId = GUILayout.TextField(achievementId);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Add Progress %:", GUILayout.Width(80));
            achievementProgress = GUILayout.TextField(achievementProgress);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(achievementError))
            {
                GUI.color = Color.red;
                GUILayout.Label(achievementError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Save"))
            {
                long id = 0;
                // A failed parse leaves id at 0, so text like "abc" falls into the id < 1 check
                // together with zero and negative ids.
                long.TryParse(achievementId, out id);
                if (id < 1)
                {
                    achievementError = "Invalid Achievement Id";
                }
                else
                {
                    achievementError = string.Empty;
                    // Searches the loaded achievements for the id. If none matches, no request is
                    // sent and busy stays false.
                    foreach (CBAchievement achievement in achievements)
                    {
                        if (achievement.id == id)
                        {
                            busy = true;
                            textLog = string.Empty;
                            int progress = 0;
                            // Progress text that does not parse is sent as 0.
                            int.TryParse(achievementProgress, out progress);
                            CBManager.instance.AchievementProgress(achievement, progress);
                            break;
                        }
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }

    private void DisplayFriends()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("FRIENDS");
        GUI.color = Color.white;

        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Username:", GUILayout.Width(80));
            friendName = GUILayout.TextField(friendName);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(friendError))
            {
                GUI.color = Color.red;
                GUILayout.Label(friendError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Add"))
            {
                if (string.IsNullOrEmpty(friendName))
                {
                    friendError = "Enter the Username of your friend";
                }
                else
                {
                    busy = true;
                    // The log is not cleared here. OnFriendAdded reloads the friends, which
                    // rewrites the log and clears busy.
                    CBManager.instance.AddFriend(friendName);
                }
            }
            if (GUILayout.Button("Remove"))
            {
                if (string.IsNullOrEmpty(friendName))
                {
                    friendError = "Enter the Username of your friend";
                }
                else
                {
                    busy = true;
                    CBManager.instance.RemoveFriend(friendName);
                }
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }

    private void DisplayInventory()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("INVENTORY");
        GUI.color = Color.white;

        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.Label("ADD NEW ITEM");
            GUILayout.BeginHorizontal();
            GUILayout.Label("Name:", GUILayout.Width(80));
            inventoryName = GUILayout.TextField(inventoryName);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Quantity:", GUILayout.Width(80));
            inventoryQuantity = GUILayout.TextField(inventoryQuantity);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Custom key (1 as example):", GUILayout.Width(80));
            inventoryCustomKey = GUILayout.TextField(inventoryCustomKey);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Custom value:", GUILayout.Width(80));
            inventoryCustomValue = GUILayout.TextField(inventoryCustomValue);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(inventoryError))
            {
                GUI.color = Color.red;
                GUILayout.Label(inventoryError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Add"))
            {
                int quantity = 0;
                // Quantity text that does not parse becomes 0; only the name is checked.
                int.TryParse(inventoryQuantity, out quantity);
                if (string.IsNullOrEmpty(inventoryName))
                {
                    inventoryError = "Enter the item Name";
                }
                else
                {
                    busy = true;
                    // Builds a new item with its name, quantity and at most one custom pair, then
                    // sends it with Update; OnInventoryUpdated reloads the list.
                    CBInventory item = new CBInventory();
                    item.name = inventoryName;
                    item.quantity = quantity;
                    if (!string.IsNullOrEmpty(inventoryCustomKey))
                    {
                        item.customData[inventoryCustomKey] = inventoryCustomValue;
                    }
                    item.Update();
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.Label("EDIT ITEMS");
            if (inventoryItems != null)
            {
                foreach (CBInventory item in inventoryItems)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(item.name, GUILayout.Width(100));
                    // The edited text is parsed every frame. If it does not parse, for example
                    // "12a" or an empty field, the quantity stays unchanged and the field shows
                    // the old number again on the next frame. Edits stay local until Save.
                    string quantity = GUILayout.TextField(item.quantity.ToString());
                    int newQuanity = item.quantity;
                    if (int.TryParse(quantity, out newQuanity))
                    {
                        item.quantity = newQuanity;
                    }
                    if (item.customData.Count > 0)
                    {
                        // Shows only the first custom key/value pair of the item, because the loop
                        // breaks after one entry.
                        foreach (string key in item.customData.Keys)
                        {
                            GUILayout.Label(key + "=" + item.customData[key].ToString());
                            break;
                        }
                    }
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Save"))
                    {
                        busy = true;
                        textLog = string.Empty;
                        // Sends the item with its edited quantity; OnInventoryUpdated reloads the
                        // whole list, replacing any unsaved edits in other rows.
                        item.Update();
                    }
                    if (GUILayout.Button("Remove"))
                    {
                        busy = true;
                        // OnInventoryRemoved reloads the list, and OnInventoryLoaded clears busy.
                        item.Remove();
                    }
                    GUILayout.EndHorizontal();
                }
            }
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }

    private void DisplayUserFiles()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("USER FILES");
        GUI.color = Color.white;

        if (CBManager.instance.isAuthenticated)
        {
            GUILayout.Label("ADD NEW FILE");
            GUILayout.Label("Click on the button to take screenshot and send to server as file of the current user");
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (!string.IsNullOrEmpty(userFilesError))
            {
                GUI.color = Color.red;
                GUILayout.Label(userFilesError);
                GUI.color = Color.white;
            }
            if (GUILayout.Button("Take Screenshot and Send"))
            {
                busy = true;
                // Captures the current screen as bytes and uploads them with a new, empty
                // CBUserFile; OnUserFileUpdated then reloads the file list.
                byte[] screenshot = CBManager.instance.CaptureScreenShot();
                CBManager.instance.UpdateUserFile(new CBUserFile(), screenshot);
            }
            GUILayout.EndHorizontal();
            GUILayout.Label("ATTACHED FILES");
            if (userFiles != null)
            {
                foreach (CBUserFile file in userFiles)
                {
                    GUILayout.BeginHorizontal();
                    // Each file is shown by its URL, with a Remove button whose result reloads the
                    // list through OnUserFileRemoved.
                    GUILayout.Label(file.url);
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Remove"))
                    {
                        busy = true;
                        file.Remove();
                    }
                    GUILayout.EndHorizontal();
                }
            }
        }
        else
        {
            GUI.color = Color.red;
            GUILayout.Label("You must be authenticated to access data");
            GUI.color = Color.white;
        }
    }
}

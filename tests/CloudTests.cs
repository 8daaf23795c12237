/*
 * Drives the cloud-account service (CBManager) and its IMGUI demo window through the Host harness.
 * Each test builds scene objects, runs frames so the service's replies arrive, and then asserts on
 * the strings Host.Drawn reports for the last drawn frame. The helpers press buttons by their
 * text, type into the field that follows a label, and slice the drawn list. CreateUser and Logout
 * both start by pressing "Create User", so they need the window's tab row to be drawn. Job36
 * passes the folder from the constructor to Host.Reset to model a second launch that reads the
 * same stored flag.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Cloud-account jobs (36-40): the device registration object and the SDK's demo window, driven as
/// IMGUI: buttons pressed by their text, fields typed after their label, and what the window draws.
/// </summary>
public class CloudTests
{
    /// <summary>
    /// Data folder from TestSupport.NewWorld; Job36 restarts the host on it, and Job40 checks that
    /// uploaded files land under it.
    /// </summary>
    string dir;

    public CloudTests()
    {
        // xUnit builds a new instance for each test, so every test gets its own folder from this
        // call.
        dir = TestSupport.NewWorld();
    }

    /// <summary>The scene object holding the service, with the demo window beside it.</summary>
    static void DemoScene()
    {
        GameObject go = new GameObject("CloudDemo");
        go.AddComponent<CBManager>();
        go.AddComponent<DemoGUI>();
        // One frame lets the components start and the window draw once before the first press or
        // look at Host.Drawn.
        Host.RunFrames(1);
    }

    /// <summary>Presses a button and lets the replies (and the requests they chain) come back.</summary>
    static void Press(string button)
    {
        // On failure the message joins every drawn string with " | ", which shows which buttons
        // did exist.
        Assert.True(Host.PressButton(button), "no button " + button + " in: " + string.Join(" | ", Host.Drawn));
        // Five frames is the whole wait, so any chain of replies must finish within it before the
        // next assertion reads the window.
        Host.RunFrames(5);
    }

    static void Type(string label, string text)
    {
        Assert.True(Host.TypeInField(label, text), "no field after " + label);
    }

    static bool Shows(string text)
    {
        // Exact match against whole drawn strings, not a substring search, so Shows("carol") is
        // false while the list is drawn as "bob\ncarol".
        return Host.Drawn.Contains(text);
    }

    /// <summary>What the Inventory tab draws for its items (between "EDIT ITEMS" and the log).</summary>
    static string[] InventoryRows()
    {
        // With drawn ["EDIT ITEMS","Sword","2","1=sharp","Save","Remove","RESULT LOG"] this
        // returns the five middle entries. If "EDIT ITEMS" is not drawn at all, SkipWhile consumes
        // everything and the result is empty.
        return Host.Drawn.SkipWhile(d => d != "EDIT ITEMS").Skip(1).TakeWhile(d => d != "RESULT LOG").ToArray();
    }

    static void CreateUser(string username, string password, string first, string last)
    {
        // The fields are typed only after the tab is open, because Type looks for labels in what
        // the window currently draws.
        Press("Create User");
        Type("Username:", username);
        Type("Password:", password);
        Type("First Name:", first);
        Type("Last Name:", last);
        Press("Create");
    }

    static void Logout()
    {
        // Logout is pressed from the Create User tab, where this helper expects it to be drawn.
        Press("Create User");
        Press("Logout");
    }

    [Fact]
    public void Job36_DeviceRegistersOnce()
    {
        // The account name the test expects is the model followed by the id, "Phone" + "dev-42".
        Host.SetDevice("dev-42", "Phone");
        GameObject go = new GameObject("Cloud");
        go.AddComponent<CBManager>();
        go.AddComponent<AutoRegUser>();
        Host.RunFrames(50);
        // After 50 frames the flag must still be absent and after 70 it must be 1, so registration
        // has to finish between those two points.
        Assert.False(PlayerPrefs.HasKey("_DAU_Created_"));
        Host.RunFrames(20);
        Assert.Equal(1, PlayerPrefs.GetInt("_DAU_Created_"));
        Assert.Equal("Phonedev-42", CBManager.instance.loggedUser.username);
        // The account's password is its own, not one shared by every device.
        string said = null;
        CBManager.instance.OnLogin += (u, e) => said = e;
        // "123" must be rejected for the device account.
        CBManager.instance.Login<CBUser>("Phonedev-42", "123");
        Host.RunFrames(2);
        Assert.Equal("Invalid username or password", said);

        // The next launch reads the flag from the same data folder and registers nothing.
        Host.Reset(dir);
        Host.SetDevice("dev-42", "Phone");
        go = new GameObject("Cloud");
        go.AddComponent<CBManager>();
        go.AddComponent<AutoRegUser>();
        // This waits longer than the first run needed, so a second registration would have had
        // time to log a user in.
        Host.RunFrames(90);
        Assert.Null(CBManager.instance.loggedUser);
        Assert.Equal(1, PlayerPrefs.GetInt("_DAU_Created_"));
    }

    [Fact]
    public void Job37_CreateLoginAndCustomData()
    {
        DemoScene();
        Assert.Contains("COMBU DEMO", Host.Drawn);
        Press("Create");
        // Pressing Create with every field empty gives this prompt instead of sending a request.
        Assert.True(Shows("Enter Username and Password"));

        CreateUser("alice", "secret", "Alice", "Smith");
        Assert.Contains(Host.Drawn, d => d.StartsWith("User created\n- Id: ") && d.Contains("- Username: alice") && d.Contains("[CUSTOM] FirstName: Alice"));
        Press("Login User");
        Assert.True(Shows("Alice Smith"));
        Press("Logout");
        Assert.False(CBManager.instance.isAuthenticated);

        Press("Login User");
        Type("Username:", "alice");
        Type("Password:", "wrong");
        Press("Login");
        Assert.True(Shows("ERROR: Invalid username or password"));
        Assert.False(Shows("Alice Smith"));

        // Only the password is retyped: the username field still holds "alice" from the failed
        // attempt.
        Type("Password:", "secret");
        Press("Login");
        Assert.True(Shows("Alice Smith"));
        // The logged user is the demo's MyUser type, not a bare CBUser.
        Assert.IsType<MyUser>(CBManager.instance.loggedUser);

        Press("Custom Data");
        Type("Data Key:", "Level");
        Type("Data Value:", "7");
        Press("Save");
        Assert.Contains(Host.Drawn, d => d.StartsWith("User updated") && d.Contains("- [CUSTOM] Level: 7"));

        // The saved entry comes back with the next login.
        Press("Login User");
        Press("Logout");
        // The username is not typed again after logout, so the field has to keep its value.
        Type("Password:", "secret");
        Press("Login");
        Press("Custom Data");
        Assert.Contains(Host.Drawn, d => d.Contains("- Username: alice") && d.Contains("- [CUSTOM] Level: 7") && d.Contains("- [CUSTOM] LastName: Smith"));
    }

    [Fact]
    public void Job38_LeaderboardRanksSubmittedScores()
    {
        DemoScene();
        CreateUser("bob", "pw", "Bob", "Brown");
        Press("Leaderboard");
        // The leaderboard id is typed as text and parsed by the window.
        Type("Id Leaderboard:", "1");
        Press("Load");
        Type("Score Value:", "300");
        Press("Save");
        // The format is "rank) name = score" lines, a blank line, then "My score: rank) score".
        Assert.True(Shows("1) bob = 300\n\nMy score: 1) 300"));
        Logout();

        CreateUser("alice", "pw", "Alice", "Smith");
        Press("Leaderboard");
        Type("Id Leaderboard:", "99");
        Press("Load");
        Assert.True(Shows("ERROR: Leaderboard 99 not found"));
        Type("Id Leaderboard:", "1");
        Press("Load");
        Assert.True(Shows("Leaderboard: Best Defence"));
        // Alice has no score yet, so both her rank and her value are drawn empty.
        Assert.True(Shows("1) bob = 300\n\nMy score: ) "));

        Type("Score Value:", "250");
        Press("Save");
        Assert.True(Shows("1) bob = 300\n2) alice = 250\n\nMy score: 2) 250"));
        Type("Score Value:", "420");
        Press("Save");
        // Saving 420 replaces Alice's 250 instead of adding a second row, and it moves her above
        // bob.
        Assert.True(Shows("1) alice = 420\n2) bob = 300\n\nMy score: 1) 420"));
    }

    [Fact]
    public void Job39_AchievementGainsProgress()
    {
        DemoScene();
        Press("Achievements");      // signed out: nothing is loaded, so nothing empty is kept
        CreateUser("alice", "pw", "Alice", "Smith");
        Press("Achievements");
        // Each line reads "id - name: progress/second figure". Here every achievement starts at
        // 0/0.
        Assert.True(Shows("1 - First Blood: 0/0\n2 - Builder: 0/0\n3 - Hero: 0/0"));

        Type("Id Achievement:", "2");
        Type("Add Progress %:", "40");
        Press("Save");
        // Progress adds up: 40 now, and 40 + 60 = 100 after the next save, which is also when the
        // second figure becomes 1.
        Assert.True(Shows("1 - First Blood: 0/0\n2 - Builder: 40/0\n3 - Hero: 0/0"));
        Type("Add Progress %:", "60");
        Press("Save");
        Assert.True(Shows("1 - First Blood: 0/0\n2 - Builder: 100/1\n3 - Hero: 0/0"));

        // Id 0 is refused with a message and no request.
        Type("Id Achievement:", "0");
        Press("Save");
        Assert.True(Shows("Invalid Achievement Id"));
    }

    [Fact]
    public void Job40_FriendsInventoryAndFiles()
    {
        DemoScene();
        CreateUser("bob", "pw", "Bob", "Brown");
        // Bob and carol must exist as accounts before alice can add them as friends.
        Logout();
        CreateUser("carol", "pw", "Carol", "White");
        Logout();
        CreateUser("alice", "pw", "Alice", "Smith");

        Press("Friends");
        Type("Username:", "nobody");
        Press("Add");
        Assert.True(Shows("User nobody not found"));
        Type("Username:", "bob");
        Press("Add");
        Type("Username:", "carol");
        Press("Add");
        // The friend list is drawn as one newline-joined string.
        Assert.True(Shows("bob\ncarol"));
        Type("Username:", "bob");
        Press("Remove");
        Assert.True(Shows("carol"));
        Assert.False(Shows("bob\ncarol"));

        Press("Inventory");
        Type("Name:", "Sword");
        Type("Quantity:", "2");
        Type("Custom key (1 as example):", "1");
        Type("Custom value:", "sharp");
        Press("Add");
        Assert.Equal(new[] { "Sword", "2", "1=sharp", "Save", "Remove" }, InventoryRows());
        // The quantity field of an item is labelled by the item's own name.
        Type("Sword", "5");
        Press("Save");
        Assert.Equal(new[] { "Sword", "5", "1=sharp", "Save", "Remove" }, InventoryRows());
        Press("Remove");
        Assert.Empty(InventoryRows());

        Press("User Files");
        Press("Take Screenshot and Send");
        // Exactly one drawn string must be a file URL ending in ".png".
        string url = Host.Drawn.Single(d => d.StartsWith("file://") && d.EndsWith(".png"));
        Assert.Contains("/cloud/alice/", url);
        string path = new Uri(url).LocalPath;
        // The upload is stored as a local file under this test's data folder, in a per-user
        // folder.
        Assert.StartsWith(Path.GetFullPath(dir), path);
        // The saved file starts with the first four bytes of the PNG signature.
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(path).Take(4).ToArray());
        Press("Remove");
        Assert.False(Shows(url));
        // Removing the file drops it from the list and also deletes it from disk.
        Assert.False(File.Exists(path));
    }
}

/*
 * Checks that goals progress separately for each local player, that the goal, score and tip files
 * are written only when their content changes and are read back at the next start, and how
 * GoalsDisplay and the end-of-level prompt show that progress. Every test builds the lobby with
 * LevelTests.Lobby, then drives frames with EngineLoop.Step and reads files from the temporary
 * persistentDataPath that GameTest gives each test. Saved steps a frame and deletes the file it
 * checks, so each call reports only writes made since the last one. Restart runs the GameTest
 * reset again but keeps the old folder, so the next run loads what the previous one wrote.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelTests;

// Goals done per player, their display and prompt, and the data saved to and loaded from files.
public class GoalsDataTests : GameTest
{
    static string SavedFile(string name)
    {
        // GameTest points persistentDataPath at a new empty temporary directory for each test, so
        // a test starts with no saved files.
        return Path.Combine(Application.persistentDataPath, name);
    }

    static void Click(string name)
    {
        // Single throws unless exactly one UI item has this name; a press followed by a release
        // counts as a click.
        var item = Object.FindObjectsOfType<tk2dUIItem>().Single(i => i.name == name);
        item.Press();
        item.Release();
    }

    // Whether the frame saved the file (which is then removed).
    static bool Saved(string name)
    {
        // The frame runs first, so a save made during it is seen; the delete afterwards means the
        // next call sees only a new write.
        EngineLoop.Step();
        bool saved = File.Exists(SavedFile(name));
        File.Delete(SavedFile(name));
        return saved;
    }

    // A new run of the game over the same saved files.
    static void Restart()
    {
        // Constructing a test object reruns the GameTest constructor, which resets the engine and
        // the statics and switches to a fresh directory, so the old path is put back for the new
        // run to load.
        var path = Application.persistentDataPath;
        new GoalsDataTests();
        Application.persistentDataPath = path;
    }

    [Fact]
    public void GoalsAreDonePerPlayerAndSavedWhenTheyChange()
    {
        // One pad makes two local players: the keyboard at index 0 and the pad at index 1; "A" and
        // "B" are the campaign levels that a goal reported with levels must cover.
        Lobby(pads: 1, campaign: new[] { "A", "B" });
        EngineLoop.Build(() => Scenes.NewButton("Test Goal", null, "Test").gameObject.AddComponent<TestGoalProgressOnButtonPress>());
        EngineLoop.Step();
        var goals = Goals.Instance;
        var office = goals.GetGoals().Single(g => g.ID == "office all destroyed");
        // GoalDone takes the local index (1 below), while GetProgress takes the PlayerID these two
        // calls return.
        PlayerID keyboard = ControlAssignment.GetLocalPlayerID(0), pad = ControlAssignment.GetLocalPlayerID(1);

        Click("Test Goal");
        Assert.True(Saved("Goals.dat"));
        Assert.True(goals.GetProgress(keyboard, office).IsDone);
        Assert.False(goals.GetProgress(pad, office).IsStarted);
        Assert.Equal((1, 0), (goals.GetPlayerGoalDoneCount(keyboard), goals.GetPlayerGoalDoneCount(pad)));
        // A second press on a goal already done changes nothing, so nothing is saved.
        Click("Test Goal");
        Assert.False(Saved("Goals.dat"));

        // A goal reported with levels runs until it is done in every campaign level.
        goals.GoalDone(1, office.ID, "A");
        Assert.True(Saved("Goals.dat"));
        // Level "A" is already counted, so reporting it again adds no progress and writes no file.
        goals.GoalDone(1, office.ID, "A");
        Assert.False(Saved("Goals.dat"));
        Assert.True(goals.GetProgress(pad, office).IsStarted);
        Assert.False(goals.GetProgress(pad, office).IsDone);
        goals.GoalDone(1, office.ID, "B");
        Assert.True(Saved("Goals.dat"));
        Assert.True(goals.GetProgress(pad, office).IsDone);
    }

    [Fact]
    public void GoalsScoresColoursAndTipsAreSavedAndLoadedAtStart()
    {
        // The expected Tips.dat bytes (two ints and a string, as BinaryWriter lays them out),
        // placed before the lobby loads so DataManager reads them; SaveTips must write the same
        // bytes back.
        var tips = new MemoryStream();
        var writer = new BinaryWriter(tips);
        writer.Write(1);
        writer.Write(1);
        writer.Write("Rooftop");
        File.WriteAllBytes(SavedFile("Tips.dat"), tips.ToArray());

        Lobby();
        var player = ControlAssignment.GetLocalPlayerID(0);
        var colors = new CharacterColors(new Color(1, 0, 0), new Color(0, 1, 0), Color.blue);
        Goals.Instance.GoalDone(0, "rover 720");
        // After the restart 50 is not saved and 40 is, so a lower value counts as the better time.
        HighScores.Record(LevelTests.Level, 42);
        LocalPlayerColorAssignments.SetColors(player, colors);
        DataManager.SaveTips();
        EngineLoop.Step();
        Assert.Equal(tips.ToArray(), File.ReadAllBytes(SavedFile("Tips.dat")));

        // The new run's lobby loads the permanent system again, and its DataManager reads the
        // three files written above.
        Restart();
        Lobby();
        Assert.True(DataManager.DataLoaded);
        var rover = Goals.Instance.GetGoals().Single(g => g.ID == "rover 720");
        Assert.True(Goals.Instance.GetProgress(player, rover).IsDone);
        Assert.Equal(colors, LocalPlayerColorAssignments.GetColors(player));

        // The loaded best time stands until a better one.
        File.Delete(SavedFile("Scores.dat"));
        // The file was just deleted, so Saved can only find a file this record writes.
        HighScores.Record(LevelTests.Level, 50);
        Assert.False(Saved("Scores.dat"));
        HighScores.Record(LevelTests.Level, 40);
        Assert.True(Saved("Scores.dat"));
    }

    // Per local player, a mark beside each goal of the category: a short line (not started), a ring (done), or a
    // pie slice growing by four segments per campaign level done (running).
    [Fact]
    public void EachCategoryListsItsGoalsWithEveryLocalPlayersMark()
    {
        Lobby(pads: 1, campaign: new[] { "A", "B" });
        // Player 0 has Rover 720 done; player 1 has the office goal running, with one of the two
        // campaign levels done.
        Goals.Instance.GoalDone(0, "rover 720");
        Goals.Instance.GoalDone(1, "office all destroyed", "A");
        EngineLoop.Build(() =>
        {
            var sprites = Scenes.New("Sprites").AddComponent<tk2dSpriteCollectionData>();
            sprites.AddSprite("Line", new[] { Vector2.zero, Vector2.right, new Vector2(0, 1), Vector2.one }, new Material(Shader.Find("Sprite")), Vector3.one);
            foreach (var category in new[] { "vehicles", "levels" })
            {
                var screen = Scenes.New(category).transform;
                var row = Scenes.New("Row", screen);
                Scenes.Text("Name", row.transform);
                Scenes.Text("Description", row.transform);
                var display = Scenes.New("Display", screen, typeof(LinesRenderer), typeof(GoalsDisplay)).GetComponent<GoalsDisplay>();
                // The layer is the category name's length (8 for "vehicles", 6 for "levels"),
                // which lets Marks find each display's mesh.
                display.gameObject.layer = category.Length;
                display.categoryID = category;
                display.rowPrototype = row;
                display.startPosition = row.transform;
                display.linesRenderer = display.GetComponent<LinesRenderer>();
            }
        });
        EngineLoop.Step(2);

        Assert.Equal(new[] { "Rover 720", "Rover 1440" }, Rows("vehicles"));
        Assert.Equal(new[] { "Demolition" }, Rows("levels"));
        // Children 0 and 1 are the row prototype and the display, so child 2 is the first row the
        // display added.
        Assert.Equal(2.4f, GameObject.Find("vehicles").transform.GetChild(2).Find("Name").localPosition.x, 3);
        // Player 0's marks: 1.05 for the ring of the done Rover 720 and 0.15 for the short line of
        // Rover 1440; player 1 has only short lines.
        Assert.Equal("1.05,0.15", Marks("vehicles", 0));
        Assert.Equal("0.15,0.15", Marks("vehicles", 1));
        Assert.Equal("0.15", Marks("levels", 0));
        Assert.Equal(6, Marks("levels", 1).Split(',').Length);
    }

    static string[] Rows(string category)
    {
        // Only active children with a Name child count, which leaves out the display and any
        // inactive row.
        return GameObject.Find(category).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.Find("Name") != null)
            .Select(t => t.Find("Name").GetComponent<tk2dTextMesh>().text).ToArray();
    }

    // The heights of the lines drawn in the player's colour, in drawing order; each line is eight vertices.
    static string Marks(string category, int player)
    {
        // FindObjectsOfTypeAll also returns inactive objects; Single fails unless exactly one mesh
        // sits on the category's layer.
        var mesh = Resources.FindObjectsOfTypeAll<MeshFilter>().Single(f => f.gameObject.layer == category.Length).sharedMesh;
        Color32 color = ControlAssignment.GetPlayerColors(player).BodyOrDefaultForPlayer(player);
        // A line is kept when its first vertex has the player's colour; its height is the spread
        // of its eight y values, written with at most two decimals in the invariant culture.
        return string.Join(",", Enumerable.Range(0, mesh.vertices.Length / 8).Where(i => mesh.colors32[i * 8].Equals(color)).Select(i =>
        {
            var ys = mesh.vertices.Skip(i * 8).Take(8).Select(v => v.y).ToArray();
            return (ys.Max() - ys.Min()).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }));
    }

    // The end-of-level prompt congratulates when any local player has done every goal, and fades in from the
    // fifth second to the tenth.
    [Theory]
    [InlineData(false, "Check out the achievements for more challenges!")]
    [InlineData(true, "You have completed all achievements! We are truly impressed!")]
    public void TheEndOfLevelPromptKnowsWhenAPlayerHasDoneEveryGoal(bool allDone, string text)
    {
        Lobby(pads: 1);
        // Skipping the first goal leaves player 1 one goal short, so the prompt must not
        // congratulate.
        foreach (var goal in Goals.Instance.GetGoals().Skip(allDone ? 0 : 1))
            Goals.Instance.GoalDone(1, goal.ID);
        var prompt = Info("In-Game UI/End of Level/Text").GetComponent<tk2dTextMesh>();

        // Activating the end-of-level object starts the prompt, so alpha is read relative to this
        // frame.
        Info("In-Game UI/End of Level").SetActive(true);
        EngineLoop.Step();
        Assert.Equal(text, prompt.text);
        Assert.Equal(0, prompt.color.a);
        EngineLoop.Step(450);
        Assert.InRange(prompt.color.a, 0.4f, 0.6f);
        EngineLoop.Step(200);
        Assert.Equal(1, prompt.color.a);
    }
}

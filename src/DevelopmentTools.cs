/*
 * Debug-only tools for testing the game. In debug builds, Start registers LunarConsole actions
 * that swap the next slingshot bubble, reload the scene with or without resetting progress, print
 * level data, and load levels listed in a remote file list. Loading a level downloads its JSON,
 * stores it on BoardManager's puzzle as levelID and levelJSON, and then runs the map-to-puzzle
 * transition. Opening the console pauses time and closing it restores Variables.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LunarConsolePlugin;
using SimpleJSON;

public class DevelopmentTools : MonoBehaviour
{
    List<LevelLoadButton> levelButtons;
    public static DevelopmentTools dt;

    private void Awake()
    {
        dt = this;
    }

    public void DownloadAndOpenLevel(string fileName)
    {
        // Every registered UI screen is hidden before the download starts.
        Lordarex.UIElement.HideAllUI();
        StartCoroutine(DownloadAndOpenLevelCoroutine(fileName));
    }

    IEnumerator DownloadAndOpenLevelCoroutine(string fileName)
    {
        // The current level is removed before the request is made, so a failed download leaves no
        // level loaded.
        BoardManager.bm.Puzzle.RemoveLevel();
        string url = GetJsonURL(fileName);
        WWW www = new WWW(url);
        yield return www;
        // On error, DownloadFailed has already logged and disposed the request, so this line only
        // exits.
        if (DownloadFailed(www)) yield break;
        
        // store the downloaded json in the Puzzle object (as if we downloaded it from the db).
        BoardManager.bm.Puzzle.levelID = fileName;
        BoardManager.bm.Puzzle.levelJSON = www.text;
        www.Dispose();

        // Reached only after a successful download, once levelID and levelJSON are set.
        BoardManager.bm.RunMapToPuzzleTrans();
    }

    /// <summary>
    /// Logs and disposes a request that failed.
    /// </summary>
    static bool DownloadFailed(WWW www)
    {
        // A null or empty error counts as success. The request is then left for the caller to read
        // and dispose.
        if (string.IsNullOrEmpty(www.error)) return false;
        Debug.LogError(www.error);
        www.Dispose();
        return true;
    }

    public static string GetJsonURL(string fileName)
    {
        return "http://tools.example/bubbles/levels/" + fileName + ".json";
    }

    void Start()
    {
        // Release builds register nothing, so none of the console actions or level entries exist
        // there.
        if (!Debug.isDebugBuild)
        {
            return;
        }
        // game
        LunarConsole.RegisterAction("[GAME] Load With Snow", new System.Action(LoadShooterWithSnow));
        LunarConsole.RegisterAction("[GAME] Load With Tornado", new System.Action(LoadShooterWithTornado));
        LunarConsole.RegisterAction("[GAME] Load With Sun", new System.Action(LoadShooterWithSun));
        LunarConsole.RegisterAction("[GAME] Load With Thunder", new System.Action(LoadShooterWithThunder));

        // global 
        LunarConsole.RegisterAction("[GLOBAL] Reload game", new System.Action(ReloadGame));
        LunarConsole.RegisterAction("[GLOBAL] Reload game and reset progress", new System.Action(ReloadGameAndResetProgress));

        // levels
        LunarConsole.RegisterAction("[LVL] Print level data", new System.Action(LevelGenerator.lg.PrintLevelData));
        LunarConsole.RegisterAction("[LVL] Refresh Levels", new System.Action(RefreshLevels));
        // The list is fetched once at startup, and the Refresh action fetches it again. Each fetch
        // registers another set of level actions and appends to levelButtons.
        RefreshLevels();

        // unity time update
        LunarConsole.onConsoleOpened = new System.Action(OnLunarConsoleOpened);
        LunarConsole.onConsoleClosed = new System.Action(OnLunarConsoleClosed);
    }

    private void OnLunarConsoleOpened()
    {
        // A timeScale of 0 freezes time-based gameplay while the console is open.
        Time.timeScale = 0;
    }

    public void OnLunarConsoleClosed()
    {
        // Restores the configured game speed from Variables rather than 1.
        Time.timeScale = Variables.timeScale;
    }

    void RefreshLevels()
    {
        StartCoroutine(RefreshLevelsCorutine());
    }

    IEnumerator RefreshLevelsCorutine()
    {
        // The list is created on first use so later refreshes add to the same list. It holds every
        // LevelLoadButton whose LoadLevel was registered as an action.
        if (levelButtons == null)
        {
            levelButtons = new List<LevelLoadButton>();
        }

        WWW www = new WWW("http://tools.example/bubbles/filelist.json");
        yield return www;
        if (DownloadFailed(www)) yield break;
        JSONNode levelNode = JSON.Parse(www.text);
        www.Dispose();

        // Each entry of the file list is read by position. Item 0 is handed to LevelLoadButton,
        // and items 2 and 1 form the console label.
        string[,] levels = new string[levelNode.Count, 3];
        for (int i = 0; i < levelNode.Count; i++)
        {
            levels[i, 0] = (string)levelNode[i][0];
            levels[i, 1] = (string)levelNode[i][1];
            levels[i, 2] = (string)levelNode[i][2];
        }

        for (int i = 0; i < levels.GetLength(0); i++)
        {
            LevelLoadButton levelLoadButton = new LevelLoadButton(levels[i, 0]);
            // The index is zero-padded to the digit count of the total. With 120 levels the format
            // is D3, so entry 7 shows as [007].
            LunarConsole.RegisterAction(string.Format("[LVL][{0}] {1} - {2}", i.ToString("D" + levels.GetLength(0).ToString().Length), levels[i, 2], levels[i, 1]), new System.Action(levelLoadButton.LoadLevel));
            levelButtons.Add(levelLoadButton);
        }
    }

    [ContextMenu("DropLooseBubbles")]
    void DropLooseBubbles()
    {
        PuzzleGrid.pg.DropBubbles();
    }

    void ReloadGame()
    {
        LunarConsole.Hide();
        // Time is restored before the scene loads, so the reloaded game does not start paused.
        OnLunarConsoleClosed();
        SceneManager.LoadScene("Persistent");
    }

    [ContextMenu("ReloadGameAndResetProgress")]
    void ReloadGameAndResetProgress()
    {
        // New player data is created and saved before the reload, so the fresh scene starts from
        // reset progress.
        PlayerDataManager.pdm.CreateNewPlayerDataAndSave();
        ReloadGame();
    }

    [ContextMenu("LoadShooterWithSun")]
    void LoadShooterWithSun()
    {
        // The power-bubble loaders close the console, restore time and call Reload after the swap.
        // The colour loaders further down only swap the next bubble.
        LunarConsole.Hide();
        OnLunarConsoleClosed();
        Slingshot.ss.ReplaceNextBubble(typeof(SunBubble));
        Slingshot.ss.Reload();
    }
    [ContextMenu("LoadShooterWithSnow")]
    void LoadShooterWithSnow()
    {
        LunarConsole.Hide();
        OnLunarConsoleClosed();
        Slingshot.ss.ReplaceNextBubble(typeof(SnowBubble));
        Slingshot.ss.Reload();
    }
    [ContextMenu("LoadShooterWithThunder")]
    void LoadShooterWithThunder()
    {
        LunarConsole.Hide();
        OnLunarConsoleClosed();
        Slingshot.ss.ReplaceNextBubble(typeof(ThunderBubble));
        Slingshot.ss.Reload();
    }
    [ContextMenu("LoadShooterWithTornado")]
    void LoadShooterWithTornado()
    {
        LunarConsole.Hide();
        OnLunarConsoleClosed();
        Slingshot.ss.ReplaceNextBubble(typeof(TornadoBubble));
        Slingshot.ss.Reload();
    }

    [ContextMenu("LoadShooterWithYellow")]
    void LoadWithYellow()
    {
        Slingshot.ss.ReplaceNextBubble(typeof(YellowBubble));
    }
    [ContextMenu("LoadShooterWithRed")]
    void LoadWithRed()
    {
        Slingshot.ss.ReplaceNextBubble(typeof(RedBubble));
    }
    [ContextMenu("LoadShooterWithBlue")]
    void LoadWithBlue()
    {
        Slingshot.ss.ReplaceNextBubble(typeof(BlueBubble));
    }
    [ContextMenu("LoadShooterWithPink")]
    void LoadWithPink()
    {
        Slingshot.ss.ReplaceNextBubble(typeof(PinkBubble));
    }

    [ContextMenu("DebugGridSlots")]
    public void DebugGridSlots()
    {
        string gridString = string.Empty;
        // Builds one line per slot in index order, giving its coordinate and local position, and
        // logs them all as a single message.
        for (int i = 0; i < GridSlotManager.slotsIndex.Count; i++)
        {
            GridSlot slot = GridSlotManager.slotsIndex[i];
            gridString += string.Format("\n Index: {0}, Coordinate: {1}, LocalPos: {2}", i, slot.coordinate, slot.localPosition);
        }
        Debug.Log(gridString);
    }

    [ContextMenu("ObjectArrayTest")]
    void ObjectArrayTest()
    {
        object[] objects = new object[5];
        objects[0] = new object();
        objects[1] = new Vector2Int[2] { new Vector2Int(12,-3), Vector2Int.zero };
        objects[2] = "String literal";
        objects[3] = 3;
        objects[4] = null;

        WriteArray(objects);
    }

    static void WriteArray(object[] array)
    {
        foreach (object item in array)
        {
            // Only Vector2Int[] items are logged: first the length, then each element. The other
            // objects, including null, are skipped. For the test data this logs 2, (12, -3) and
            // (0, 0).
            if (item != null && item is Vector2Int[])
            {
                Vector2Int[] vectorArray = item as Vector2Int[];
                Debug.Log(vectorArray.Length);
                for (int j = 0; j < vectorArray.Length; j++)
                {
                    Debug.Log(vectorArray[j].ToString());
                }
            }
        }
    }

    [ContextMenu("LogInputDisabledIds")]
    public void LogInputDisabledIds()
    {
        PlayerController.LogInputDisabledIds();
    }
}

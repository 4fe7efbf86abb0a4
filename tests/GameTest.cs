using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is global static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays from Title, as the start does, with its own data (a copy of the
/// shipped stages) and save folders; Play returns what its commands printed.</summary>
public abstract class GameTest : IDisposable
{
    static readonly byte[] Stages = File.ReadAllBytes(Path.Combine(StandIn.DataPath, "Resources", "Data", "STAGE_MASTER99.txt"));
    static bool registered;
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "blocktest-" + Guid.NewGuid().ToString("N"));
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Directory.CreateDirectory(Data);
        File.WriteAllBytes(Path.Combine(Data, "STAGE_MASTER99.txt"), Stages);
        Console.SetOut(log);
        Boot();
    }

    public void Dispose()
    {
        StandIn.Clear();
        Console.SetOut(console);
        Directory.Delete(Dir, true);
    }

    protected string Data => Path.Combine(Dir, "Resources", "Data");
    protected static GameDataMan G => Singleton<GameDataMan>.I;
    protected static PlayerData PD => G.GetData<PlayerData>(GameDataMan.DATA_TAG.PLAYER_DATA);
    protected static Main M => GameObject.Find("Main Root").GetComponent<Main>();
    protected static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
    protected static string Text(string label) => Get<UILabel>(label).text;
    protected static bool On(string button) => Get<UIButton>(button).isEnabled;
    protected static bool Has(string name) => GameObject.Find(name) != null;
    protected static string Stock => Text("StockLabel");

    /// <summary>A restart: the folders stay.</summary>
    protected void Boot()
    {
        StandIn.Clear();
        StandIn.DataPath = Dir;
        StandIn.PersistentDataPath = Path.Combine(Dir, "save");
        if (!registered) { Scenes.Register(); registered = true; }
        StandIn.Boot("Title");
        StandIn.Frame();
    }

    protected string Play(params string[] lines)
    {
        int from = log.GetStringBuilder().Length;
        foreach (string l in lines) Program.Run(l);
        return log.ToString().Substring(from);
    }

    /// <summary>Rolls R L U D, each a key and 0.4 s.</summary>
    protected void Keys(string moves)
    {
        foreach (char c in moves) Play("key " + (c == 'R' ? "Right" : c == 'L' ? "Left" : c == 'U' ? "Up" : "Down"), "wait 0.4");
    }

    /// <summary>Title → Start → stage n (unlocked), ready for input.</summary>
    protected void Stage(int n)
    {
        PD.ClearStage = Math.Max(PD.ClearStage, n - 1);
        Play("click Start", "wait 2", "click Stage" + n, "wait 6");
    }

    /// <summary>Writes stages "id count goal: row0 cells / row1 cells ..." to slot.</summary>
    protected static void Write(string slot, params string[] stages)
    {
        StageMaster m = new StageMaster();
        foreach (string s in stages) {
            string[] head = s.Split(':')[0].Split(' '), rows = s.Split(':')[1].Split('/');
            StageMaster.StageData d = new StageMaster.StageData(int.Parse(head[0])) { count = int.Parse(head[1]), goalType = int.Parse(head[2]) };
            for (int z = 0; z < rows.Length; z++) {
                string[] c = rows[z].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (int x = 0; x < c.Length; x++) d.map[z][x] = int.Parse(c[x]);
            }
            m.stageData.Add(d);
        }
        G.SaveData(m, GameDataMan.DATA_TAG.STAGE_MASTER, false, slot);
    }

    protected static StageMaster Read(string slot) => G.LoadData<StageMaster>(GameDataMan.DATA_TAG.STAGE_MASTER, false, slot);

    /// <summary>The block made last at cell (x, row).</summary>
    protected static Transform Cell(int x, int row)
    {
        Transform f = M.FieldParent, found = null;
        for (int i = 0; i < f.childCount; i++)
            if (Mathf.RoundToInt(f.GetChild(i).localPosition.x) == x && Mathf.RoundToInt(f.GetChild(i).localPosition.z) == -row) found = f.GetChild(i);
        return found;
    }

    /// <summary>A tap on top of cell (x, row) through the main camera.</summary>
    protected static string Tap(int x, int row)
    {
        Camera c = Camera.main;
        Vector3 d = Quaternion.Inverse(c.transform.rotation) * (new Vector3(x, 0, -row) - c.transform.position);
        float h = (float)Math.Tan(c.fieldOfView * Math.PI / 360);
        return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}",
            (d.x / d.z / h / c.aspect + 1) / 2 * Screen.width, (d.y / d.z / h + 1) / 2 * Screen.height);
    }
}

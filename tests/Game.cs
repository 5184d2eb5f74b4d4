using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

// Starts the game as the host does, against the game server stand-in on loopback, and acts as a player:
// presses nodes through the engine's input and the UI's event pump, types text, steps frames.
public sealed class Game : IDisposable
{
    public const string SECRET = "test-secret";
    public readonly GameServer.Server Server;

    public readonly StringWriter Log = new StringWriter();

    public Game(Action<GameServer.Server> _Setup = null)
    {
        Console.SetOut(Log);
        Server = new GameServer.Server { Port = 0, Secret = SECRET, BotDelay = 0.05, HandPause = 0.2, Seed = 1 };
        if (_Setup != null)
            _Setup(Server);
        Server.Start();
        Start(Path.Combine(Path.GetTempPath(), "poker-tests", Guid.NewGuid().ToString("N")));
    }

    public string DataFolder { get; private set; }

    // (Re)starts the client with the given data folder, as a new run of the host would.
    public void Start(string _DataFolder)
    {
        PlayerLoop.Reset();
        DataFolder = _DataFolder;
        PlayerLoop.DataFolder = _DataFolder;
        Scene.Build(1280, 720, 320f, SECRET);
        Step(2);
    }

    public void Step(int _Frames = 1)
    {
        for (int i = 0; i < _Frames; i++)
        {
            PlayerLoop.Step(1f / 30f);
            Thread.Sleep(2);
        }
    }

    // Steps frames until the condition holds; fails after _Seconds of real time.
    public void WaitFor(Func<bool> _Condition, string _What, float _Seconds = 15f)
    {
        DateTime end = DateTime.Now.AddSeconds(_Seconds);
        while (!_Condition())
        {
            if (DateTime.Now > end)
                throw new TimeoutException("Waited in vain for " + _What + "; log:\n" + LogTail());
            Step();
        }
    }

    // The live node whose path ends with _Path ("a/b/c" of node ids).
    public UINode Find(string _Path)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(UINode)).Cast<UINode>()
            .Where(n => n.gameObject.activeInHierarchy && PathOf(n.transform).EndsWith("/" + _Path))
            .LastOrDefault();
    }

    public UINode WaitForNode(string _Path, float _Seconds = 15f)
    {
        UINode node = null;
        try
        {
            WaitFor(() => (node = Find(_Path)) != null, "node " + _Path, _Seconds);
        }
        catch (TimeoutException e)
        {
            throw new TimeoutException(e.Message + "; live nodes:\n" + string.Join("\n", UnityEngine.Object.FindObjectsOfType(typeof(UINode))
                .Cast<UINode>().Where(n => n.gameObject.activeInHierarchy).Select(n => PathOf(n.transform)).OrderBy(p => p)));
        }
        return node;
    }

    string LogTail()
    {
        string[] lines = Log.ToString().Split('\n');
        return string.Join("\n", lines.Skip(Math.Max(0, lines.Length - 60)));
    }

    static string PathOf(Transform _Transform)
    {
        return _Transform == null ? string.Empty : PathOf(_Transform.parent) + "/" + _Transform.name;
    }

    // A tap on the centre of the node: mouse down and up through the engine's input.
    public void Press(string _Path)
    {
        Press(WaitForNode(_Path));
    }

    public void Press(UINode _Node)
    {
        Vector2 centre = _Node.RectInWCS.center;
        Vector2 screen = new Vector2(centre.x * UICamera.pixelSize, (UICamera.height - centre.y) * UICamera.pixelSize);
        Input.SetMouse(screen, true);
        Step();
        Input.SetMouse(screen, false);
        Step(2);
    }

    // Focuses a text field by a tap, types the text and confirms it with Return.
    public void Type(string _Path, string _Text)
    {
        Press(_Path);
        Input.TypeText(_Text);
        Step();
        Input.PressKey(KeyCode.Return);
        Step();
        Input.ReleaseKey(KeyCode.Return);
        Step(2);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        Server.Stop();
    }
}

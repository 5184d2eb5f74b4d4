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
        // A new run of the host is a new process: the game's singletons held in statics start afresh too.
        typeof(Account).GetField("m_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // ...and no old object (the old Account among them) still listens to the game's events.
        foreach (var field in typeof(EventSink).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
            if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                field.SetValue(null, null);
        Scene.Build(1280, 720, 320f, SECRET);
        // The managers that their static constructors create once a process.
        if (AtlasManager.Instance == null)
            Prime31.AbstractManager.initialize(typeof(AtlasManager));
        if (FriendManager.instance == null)
            Prime31.AbstractManager.initialize(typeof(FriendManager));
        Prime31.AbstractManager.initialize(typeof(RemoteNotificationManager));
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
        // The server's ports are freed even when the game fails to tear down, so the next test can start.
        try
        {
            PlayerLoop.Reset();
        }
        finally
        {
            Server.Stop();
        }
    }

    // The live button showing _Text (menu entries are numbered, not named).
    public UIButton WaitForButton(string _Text, float _Seconds = 15f)
    {
        UIButton button = null;
        WaitFor(() => (button = UnityEngine.Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>()
            .LastOrDefault(b => b.gameObject.activeInHierarchy && b.Text == _Text)) != null, "a button \"" + _Text + "\"", _Seconds);
        return button;
    }

    public void LogInAsGuest()
    {
        Press("login_buttons/button_guest");
        WaitFor(() => Account.instance != null && Account.instance.Status == AccountStatus.Logged, "the guest to be logged in");
        WaitForNode("main/button_play_now");
        // The first login's play-now tutorial lets only the play button be tapped until it has run.
        WaitFor(() => Find("playnow_tutorial") == null, "the play-now tutorial to end", 30f);
        // The day's first login brings the casino's gift offer, queued with the other server events; the guest declines it.
        Press(WaitForButton("DECLINE"));
    }

    // A new game with a guest logged in and the menu bar's _Button pressed, once _Node shows; disposed if that fails.
    public static Game LoggedInAt(string _Button, string _Node, Action<GameServer.Server> _Setup = null)
    {
        var game = new Game(_Setup);
        try
        {
            game.LogInAsGuest();
            game.Press(_Button);
            game.WaitForNode(_Node);
            return game;
        }
        catch
        {
            game.Dispose();
            throw;
        }
    }

    // The server's record of the player signed in here.
    public GameServer.Account Me
    {
        get { lock (Server.Sync) return Server.Accounts.Values.First(a => !a.IsBot && a.Connection != null && !a.Connection.Closed); }
    }

    // One finger at a point of the UI (points, origin top-left) through the engine's touches, for one frame.
    public void Touch(Vector2 _Point, TouchPhase _Phase)
    {
        Vector2 screen = new Vector2(_Point.x * UICamera.pixelSize, (UICamera.height - _Point.y) * UICamera.pixelSize);
        Input.SetTouches(new Touch { fingerId = 1, position = screen, phase = _Phase, tapCount = 1 });
        Step();
    }

    // A finger put down at _From, moved to _To in _Steps moves, and lifted there.
    public void Drag(Vector2 _From, Vector2 _To, int _Steps = 6)
    {
        Touch(_From, TouchPhase.Began);
        for (int i = 1; i <= _Steps; i++)
            Touch(Vector2.Lerp(_From, _To, (float)i / _Steps), TouchPhase.Moved);
        Touch(_To, TouchPhase.Ended);
        Step();
    }

    // Whether a live text or label shows text containing _Text; WaitForText waits for one.
    public bool Shows(string _Text)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(UIText)).Cast<UIText>().Any(t => t.gameObject.activeInHierarchy && t.Text != null && t.Text.Contains(_Text))
            || UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().Any(l => l.gameObject.activeInHierarchy && l.Text != null && l.Text.Contains(_Text));
    }

    public void WaitForText(string _Text, float _Seconds = 15f)
    {
        WaitFor(() => Shows(_Text), "the text \"" + _Text + "\"", _Seconds);
    }
}

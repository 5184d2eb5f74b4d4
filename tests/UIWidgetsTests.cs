/*
 * Tests UI widgets by feeding simulated touches, key presses and typed text to a Game, stepping
 * its frames, then checking widget state and callbacks. Each test builds its widgets under a root
 * node from UICoreTests.Root inside a using-scoped Game. Tap presses and releases at a node's
 * centre and steps once so the event pump handles the touch. The atlas tests write a PNG into
 * Resources/Atlases with PutAtlasTexture before the Game is created. The web image test serves a
 * PNG from an HttpListener on a background thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

// Widgets driven by touches through the engine's Input and the UI event pump,
// and the atlas, web image and text they draw with.
public class UIWidgetsTests
{
    /// <summary>
    /// Most widgets here use the "default" style, which is looked up again on each access.
    /// </summary>
    static UIStyle Style { get { return UIRender.GetStyle("default"); } }

    static void Tap(Game _Game, UINode _Node)
    {
        // Both phases land on the centre of the world-space rect, so the release also falls inside
        // the node.
        Vector2 centre = _Node.RectInWCS.center;
        _Game.Touch(centre, TouchPhase.Began);
        _Game.Touch(centre, TouchPhase.Ended);
        // One step after the release lets the touch be handled before the caller asserts.
        _Game.Step();
    }

    // A plain texture of that size in the game's Resources/Atlases, as the art of a sprite of that name.
    static void PutAtlasTexture(string _Name, int _Width, int _Height)
    {
        // The path is rooted at AppContext.BaseDirectory, and CreateDirectory does nothing if the
        // folder already exists.
        string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Atlases");
        Directory.CreateDirectory(folder);
        // Only the dimensions of this blank texture matter, since the tests compare PixelSize with
        // them.
        File.WriteAllBytes(Path.Combine(folder, _Name + ".png"), new Texture2D(_Width, _Height).EncodeToPNG());
    }

    // Buttons and text fields pressed and typed into

    [Fact]
    public void ButtonRunsItsActionOnATapOnItsRectButNotWhenCoveredOrReleasedFarAway()
    {
        using (var game = new Game())
        {
            int pressed = 0, covered = 0;
            UIButton button = UIButton.Create(UICoreTests.Root("widgets"), "ok", new Rect(100, 100, 200, 60), "OK", Style, () => pressed++);
            Tap(game, button);
            Assert.Equal(1, pressed);

            Vector2 centre = button.RectInWCS.center;
            game.Touch(centre, TouchPhase.Began);
            // The release is 200 units below the centre, outside the 60-high rect, so the count
            // stays at 1.
            game.Touch(centre + new Vector2(0, 200), TouchPhase.Ended);
            Assert.Equal(1, pressed);

            // The cover's rect (50,50,400,200) on a Popup-priority root spans the button's
            // (100,100,200,60), so a tap at the button's centre reaches the cover instead.
            UIButton cover = UIButton.Create(UICoreTests.Root("cover", UIPriority.Popup), "cover", new Rect(50, 50, 400, 200), "", Style, () => covered++);
            Tap(game, button);
            Assert.Equal(1, pressed);
            Assert.Equal(1, covered);

            // Removing the cover's root and stepping once makes the button the hit target again.
            cover.Parent.Remove();
            game.Step();
            Tap(game, button);
            Assert.Equal(2, pressed);
        }
    }

    [Fact]
    public void TextFieldFocusedByATapTakesTypedTextUpToItsLength()
    {
        using (var game = new Game())
        {
            string committed = null;
            // The final 8 is the length limit, so typing the 9-character "Alexander" keeps
            // "Alexande".
            UITextField field = UITextField.Create(UICoreTests.Root("widgets"), "nick", new Rect(100, 100, 300, 50), "", "Your nick", Style, 8);
            field.OnCommitChanges = t => committed = t;
            Assert.False(field.IsEditing);
            Tap(game, field);
            Assert.True(field.IsEditing);

            Input.TypeText("Alexander");
            game.Step();
            // Return is pressed, stepped, released and stepped twice more before editing should
            // end and OnCommitChanges should have fired.
            Input.PressKey(KeyCode.Return);
            game.Step();
            Input.ReleaseKey(KeyCode.Return);
            game.Step(2);
            Assert.False(field.IsEditing);
            Assert.Equal("Alexande", field.Text);
            Assert.Equal("Alexande", committed);
        }
    }

    // What widgets draw with: atlas sprites, web images and text

    [Fact]
    public void AtlasRegistersASpriteFromItsTextureInResources()
    {
        PutAtlasTexture("test_sprite", 48, 24);
        using (var game = new Game())
        {
            // A size request reads the texture at once; an image on screen gets the sprite packed into the atlas.
            UIAtlasRect sized = null;
            AtlasManager.Instance.Register("test_sprite", UIScaleMode.StretchToFill, null, s => sized = s, true);
            // The size reported through the callback matches the 48x24 texture written above.
            Assert.Equal(new Vector2(48, 24), new Vector2(sized.PixelSize.width, sized.PixelSize.height));

            UIStyle style = UIRender.GetStyle("test_sprite_style");
            style.StateNormal.ImageName = "test_sprite";
            UIImage image = UIImage.Create(UICoreTests.Root("widgets"), "image", new Rect(10, 10, 48, 24), style);
            // The image is only packed after some frames, so the game is stepped until the image
            // reports a valid sprite.
            game.WaitFor(() => image.ImageIsValid, "the sprite");
            UIAtlasRect sprite = AtlasManager.Instance.GetLoadedSprite("test_sprite", null);
            Assert.True(sprite.Valid);
            Assert.Equal(new Vector2(48, 24), new Vector2(sprite.PixelSize.width, sprite.PixelSize.height));

            UIAtlasRect missing = null;
            // No PNG exists under this name, so missing must stay null.
            AtlasManager.Instance.Register("no_such_sprite", UIScaleMode.StretchToFill, null, s => missing = s, true);
            Assert.Null(missing);
        }
    }

    [Fact]
    public void WebImageFromALoopbackServerReachesItsImage()
    {
        // The 30x20 PNG is drawn at twice its pixels at half scale, giving the 60x40 asserted
        // below.
        byte[] png = new Texture2D(30, 20).EncodeToPNG();
        int requests = 0;
        var listener = new HttpListener();
        // The web stand-in's port, which is also the HTTP proxy of the test command: every request comes here.
        int port = 20080;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // Each request gets the same PNG and is counted, with the count updated atomically because
        // the test thread reads it. Exceptions are swallowed so the loop can leave once the
        // listener closes.
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    Interlocked.Increment(ref requests);
                    context.Response.ContentType = "image/png";
                    context.Response.OutputStream.Write(png, 0, png.Length);
                    context.Response.Close();
                }
                catch (Exception) { }
            }
        }) { IsBackground = true }.Start();
        try
        {
            using (var game = new Game(s => s.HttpPort = 0))
            {
                UIStyle request = AtlasManager.Instance.PrefetchGenericImage("http://127.0.0.1:" + port + "/pic.png", WebImageScale.HALF, false, int.MaxValue, true, true);
                UIWebImage image = UIWebImage.Create(UICoreTests.Root("widgets"), "picture", new Rect(10, 10, 100, 100), request, true);
                game.WaitFor(() => image.RealImage.ImageIsValid, "the web image");
                game.Step(2);
                // A nonzero count shows the image was fetched through this listener.
                Assert.True(requests > 0);
                // A half-scale web image shows at twice its pixels; the auto-sized node takes that size.
                Assert.Equal(new Vector2(60, 40), new Vector2(image.Rect.width, image.Rect.height));
            }
        }
        finally
        {
            // Closing ends IsListening, so the serving loop stops after its pending GetContext
            // fails.
            listener.Close();
        }
    }

    [Fact]
    public void TextBuildsAGlyphQuadForEachCharacterInOrder()
    {
        using (var game = new Game())
        {
            // The 600-wide rect fits "Hi there" on one line, so each glyph should lie to the right
            // of the one before.
            UIText text = UIText.Create(UICoreTests.Root("widgets"), "text", new Rect(0, 0, 600, 60), "Hi there", Style);
            var quads = text.GetSprites();
            // The space counts as a character too, so "Hi there" gives 8 quads.
            Assert.Equal("Hi there".Length, quads.Count);
            for (int i = 1; i < quads.Count; i++)
                Assert.True(quads[i].Position.x > quads[i - 1].Position.x);
            Assert.All(quads, q => Assert.True(q.Position.width > 0 && q.Position.height > 0));

            // Setting Text rebuilds the quads, so "Hey" gives 3.
            text.Text = "Hey";
            Assert.Equal(3, text.GetSprites().Count);
        }
    }

    // Scrolled lists, the buy-in wheel and toggles

    static UIObjectsList Rows(UINode _Root, int _Count)
    {
        // Every query is answered with the integers 0 to _Count-1, echoing id and reset. Each
        // index becomes a 50-high row named "row" plus the index.
        UIObjectsList list = UIObjectsList.Create(_Root, "objects", new Rect(100, 100, 400, 300),
            (query, id, reset, respond) => respond(new ArrayList(Enumerable.Range(0, _Count).ToArray()), id, reset),
            (group, style, item, index) => UIObjectsListItemSeparator.Create(group, "row" + index, new Rect(0, 0, 400, 50), "Row " + index), null);
        // An empty manual search triggers the first fill.
        list.SearchManual(string.Empty);
        return list;
    }

    [Fact]
    public void DraggedListScrollsAndComesToRestInsideItsBounds()
    {
        using (var game = new Game())
        {
            UIObjectsList list = Rows(UICoreTests.Root("widgets"), 30);
            game.Step();
            // The scroll bar is taken to be the first child of the list's scroll view.
            UIDraggable drag = list.GetChilds().OfType<UIDraggable>().First();
            UINode bar = list.GetChilds().OfType<UIScrollView>().First().GetChilds()[0];

            // Pulled down past the first row it springs back to it.
            game.Drag(new Vector2(300, 150), new Vector2(300, 350));
            game.Step(90);
            // After springing back, the movable top sits level with the draggable top, within 1
            // unit.
            Assert.Equal(0f, drag.Movable.RectInWCS.yMin - drag.RectInWCS.yMin, 1);

            game.Drag(new Vector2(300, 350), new Vector2(300, 150));
            game.Step(90);
            float top = drag.Movable.RectInWCS.yMin - drag.RectInWCS.yMin;
            // 30 rows of 50 make 1500 units of content in a 300-high view, so the offset can go no
            // lower than -1200. The 200-unit upward drag must leave it at least 150 up.
            Assert.InRange(top, -(30 * 50 - 300), -150f);
            Assert.True(bar.Rect.y > 0);
            // The find path checks that row12 is present under the movable node after scrolling.
            Assert.NotNull(game.Find("objects/list/movable/row12"));
        }
    }

    /// <summary>
    /// Six 100-wide labels span 600 units, more than the 500-wide wheel.
    /// </summary>
    class BetsWheel : UIBuyInWheel
    {
        protected override void CreateLabels()
        {
            for (int i = 0; i < 6; i++)
                UIText.Create(Draggable.Movable, "bet" + i, new Rect(i * 100, 10, 100, 40), "Bet " + i, Style);
        }
    }

    [Fact]
    public void BuyInWheelSnapsToTheChildClosestToItsCentre()
    {
        PutAtlasTexture("test_wheel", 400, 100);
        using (var game = new Game())
        {
            // The background style depends on AppConfig.IS_HD, so the test points whichever one is
            // in use at the 400x100 texture.
            UIRender.GetStyle(AppConfig.IS_HD ? "lobby_bets_wheel_hd" : "lobby_bets_wheel").StateNormal.ImageName = "test_wheel";
            BetsWheel wheel = UITools.CreateObject<BetsWheel>(UICoreTests.Root("widgets"), "wheel");
            wheel.Create(new Rect(200, 200, 500, 200));
            UIDraggable drag = wheel.Draggable;
            // Recentring on bet0 first gives the drag a known starting child.
            drag.Recenter(drag.Movable.GetChilds()[0], true);
            game.Step();

            // Dragged left over two entries and let go slowly, it settles on the entry nearest the centre.
            Vector2 centre = drag.RectInWCS.center;
            game.Touch(centre, TouchPhase.Began);
            // Five moves of 46 units add up to 230, just over two 100-wide labels.
            for (int i = 1; i <= 5; i++)
                game.Touch(centre - new Vector2(46 * i, 0), TouchPhase.Moved);
            game.Step(5);
            // The closest child is read while the finger is still down; the release at the same
            // 230 offset should not change it.
            UINode closest = drag.GetClosestChild();
            game.Touch(centre - new Vector2(230, 0), TouchPhase.Ended);
            game.Step(90);

            Assert.NotEqual("bet0", closest.name);
            Assert.Same(closest, drag.Target);
            // Once settled, the target's centre x matches the draggable's centre within 1 unit.
            Assert.Equal(drag.RectInWCS.center.x, closest.RectInWCS.center.x, 1);
        }
    }

    [Fact]
    public void ToggleSwitchesItsStateOnEachPress()
    {
        using (var game = new Game())
        {
            bool? reported = null;
            UIToggle toggle = UIToggle.Create(UICoreTests.Root("widgets"), "sound", new Rect(100, 100, UIToggle.DEFAULT_TOGGLE_WIDTH, UIToggle.DEFAULT_TOGGLE_HEIGHT), false, "Sound", Style, on => reported = on);
            Tap(game, toggle);
            Assert.True(toggle.Toggled);
            Assert.True(reported);
            // Toggled on, the widget shows the Checked style state.
            Assert.Equal(UIStyleStateType.Checked, toggle.State);
            Tap(game, toggle);
            Assert.False(toggle.Toggled);
            Assert.False(reported);
        }
    }
}

/*
 * Tests tool behaviour on scenes built in code. Bench makes the camera and Canvas. UiTool and
 * SpriteTool make inactive tools whose fields the test sets before activating them, and Face makes
 * the foam check points and prefab. The host then moves the tools, with drag lines for UI tools
 * and mouse frames from Mouse for world sprites. Tests check foam counts, how often completion
 * events fire, positions and collider state, using Bench's screen mapping: for example, screen x
 * 700 is world x 1.32.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The drag, hover, foam and lock mechanisms of the level tools. The level scenes are not built yet, so each test builds the objects
/// a level holds (camera, "Canvas", tools, a face) and plays the player's drags, taps and mouse frames through the host.
/// Screen (568, 384) is world (0, 0); 100 px a unit.
/// </summary>
public class ToolTests
{
    static Transform Bench() { return Run.Bench(); }

    // a toolbar tool (Image, UGUIDrag with its tip at the centre, the tool script), built inactive: activate when its fields are set
    static T UiTool<T>(Transform canvas, string name, float x) where T : BaseTool
    {
        GameObject go = new GameObject(name);
        // Inactive from the start, so the added components do not run Awake or OnEnable until the
        // test activates the object, after its fields are set.
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(canvas, false);
        // x is in canvas pixels, so with the canvas scale of 0.01, -450 sits at world x -4.5, the
        // spot Near checks when the tool returns.
        go.transform.localPosition = new Vector3(x, 0, 0);
        go.AddComponent<Image>();
        // The drag tip is the tool's own transform, so contacts are tested at its centre.
        go.AddComponent<UGUIDrag>().triggerPos = go.transform;
        return go.AddComponent<T>();
    }

    // a world sprite with its collider and SpriteDrag, built inactive
    static T SpriteTool<T>(string name, float x, float y) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        // The position is in world units directly, with no canvas scaling.
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<SpriteDrag>();
        return go.AddComponent<T>();
    }

    // the face: a world container with foam check points in a row at x = -1 .. 1 (cells of 30 px), and a foam "prefab"
    static ScribbleCheckData Face(out Transform face, out Transform foamPrefab)
    {
        face = new GameObject("Face").transform;
        GameObject prefabs = new GameObject("Prefabs");
        // The prefab's parent is inactive, so the foam prefab stays out of the active scene.
        prefabs.SetActive(false);
        foamPrefab = new GameObject("Foam").transform;
        foamPrefab.SetParent(prefabs.transform);
        foamPrefab.gameObject.AddComponent<SpriteRenderer>();
        ScribbleCheckData data = new ScribbleCheckData { gridSize = new Vector2(30, 30) };
        // i from -2 to 2 gives five points 0.5 apart, all at y 0.
        for (int i = -2; i <= 2; i++) data.checkPoints.Add(new Vector2(i * 0.5f, 0));
        return data;
    }

    // mouse frames: press at the first point, move through the others with the button held (30 frames a leg), release at the last
    static string[] Mouse(params float[] xy)
    {
        // xy holds x, y pairs; the first pair is where the button is pressed.
        var lines = new List<string> { "mouse " + xy[0] + " " + xy[1] + " down" };
        // Each pass is one leg from pair p to the next pair, and p + 3 < length stops at the last
        // pair; for example, Mouse(168, 384, 468, 384) gives 32 lines: a press, 30 moves and a
        // release.
        for (int p = 0; p + 3 < xy.Length; p += 2)
            for (int i = 1; i <= 30; i++)
                lines.Add("mouse " + (xy[p] + (xy[p + 2] - xy[p]) * i / 30f) + " " + (xy[p + 1] + (xy[p + 3] - xy[p + 1]) * i / 30f) + " down");
        lines.Add("mouse " + xy[xy.Length - 2] + " " + xy[xy.Length - 1] + " up");
        return lines.ToArray();
    }

    static void Near(float x, float y, Transform t)
    {
        // The tolerance is 0.01 world units, which is one screen pixel; the failure message gives
        // the actual position.
        Assert.True(Vector3.Distance(new Vector3(x, y, 0), t.position) < 0.01f, "at " + t.position);
    }

    [Fact]
    public void FoamOnEveryCheckPointThenCleanedToZeroFiresBothEventsOnce()
    {
        // Run(false) leaves the host unstarted, and the test builds its own objects.
        using (Run run = new Run(false))
        {
            Transform canvas = Bench();
            ScribbleCheckData data = Face(out Transform face, out Transform foamPrefab);
            FoamTool foam = UiTool<FoamTool>(canvas, "Foam", -450);
            foam.checkData = data;
            foam.foamPrefab = foamPrefab;
            foam.foamAddContainer = face;
            FoamCleanTool shower = UiTool<FoamCleanTool>(canvas, "Shower", -350);
            shower.foamTools = new[] { foam };
            // The shower's contact radius is 0.3 world units around its tip.
            shower.GetComponent<UGUIDrag>().triggerRadius = 0.3f;
            int added = 0, cleaned = 0;
            foam.onAddComplete.AddListener(() => added++);
            shower.onCleanComplete.AddListener(() => cleaned++);
            foam.gameObject.SetActive(true);
            shower.gameObject.SetActive(true);

            run.Do("wait 0.1", "drag /Canvas/Foam 568 384 40", "wait 0.5");   // to the middle: 3 of the 5 points
            Assert.Equal(3, foam.foamCount);
            // Foam on fewer than all five points does not fire onAddComplete.
            Assert.Equal(0, added);
            // Screen 700 is world x 1.32, past the last point at x 1, so all five are covered and
            // onAddComplete fires once.
            run.Do("drag /Canvas/Foam 700 384 40", "wait 0.5");
            Assert.Equal(5, foam.foamCount);
            // Each foamed point adds one child to the face container.
            Assert.Equal(5, face.childCount);
            Assert.Equal(1, added);
            Near(-4.5f, 0, foam.transform);   // back in the toolbar

            // After two passes of the shower all foam is gone and onCleanComplete has fired once,
            // while added stays at 1.
            run.Do("drag /Canvas/Shower 700 384 40", "wait 0.5", "drag /Canvas/Shower 700 384 40", "wait 0.5");
            Assert.Equal(0, foam.foamCount);
            Assert.Equal(0, face.childCount);
            Assert.Equal(1, cleaned);
            Assert.Equal(1, added);

            foam.ResetStatus();   // a new round: foam over all again completes again
            run.Do("drag /Canvas/Foam 700 384 40", "wait 0.5");
            Assert.Equal(2, added);
        }
    }

    [Fact]
    public void SpriteFoamToolsFollowTheMouseAndCompleteOnceOnTheirWayBack()
    {
        using (Run run = new Run(false))
        {
            Bench();
            ScribbleCheckData data = Face(out Transform face, out Transform foamPrefab);
            // The tube starts at world (-4, 0), which is screen (168, 384); the sponge starts at
            // world (-4, -2), which is screen (168, 184).
            SpriteFoamTool tube = SpriteTool<SpriteFoamTool>("Tube", -4, 0);
            tube.checkData = data;
            tube.foamPrefab = foamPrefab;
            tube.foamAddContainer = face;
            SpriteFoamCleanTool sponge = SpriteTool<SpriteFoamCleanTool>("Sponge", -4, -2);
            sponge.foamTool = tube;
            int foamed = 0, cleaned = 0;
            tube.onComplete = () => foamed++;
            sponge.onComplete = () => cleaned++;
            tube.gameObject.SetActive(true);
            sponge.gameObject.SetActive(true);

            run.Do("wait 0.1");
            run.Do(Mouse(168, 384, 468, 384));   // to x = -1: one point, the tube stays where it is let go
            Assert.Equal(1, face.childCount);
            Near(-1, 0, tube.transform);
            // Carrying on to screen x 700 covers the other four points.
            run.Do(Mouse(468, 384, 700, 384));
            run.Do("wait 0.5");
            Assert.Equal(5, face.childCount);
            Assert.Equal(1, foamed);
            Near(-4, 0, tube.transform);   // sent home when complete

            // The sponge is pressed at its own screen spot, moved up to the row of points and then
            // across it.
            run.Do(Mouse(168, 184, 168, 384, 700, 384));
            run.Do("wait 0.5");
            Assert.True(tube.IsCleanOver());
            Assert.Equal(0, face.childCount);
            Assert.Equal(1, cleaned);
            Near(-4, -2, sponge.transform);
            // After cleaning completes, the sponge has no Collider2D left.
            Assert.Null(sponge.GetComponent<Collider2D>());
        }
    }

    [Fact]
    public void UiToolDraggedOntoItsColliderRaisesHover()
    {
        using (Run run = new Run(false))
        {
            Transform canvas = Bench();
            BoxCollider2D knot = new GameObject("Knot").AddComponent<BoxCollider2D>();
            // The knot is at world (2, 0), which is screen (768, 384).
            knot.transform.position = new Vector3(2, 0, 0);
            CollisionTriggerTool glue = UiTool<CollisionTriggerTool>(canvas, "Glue", -400);
            glue.colliders = new Collider2D[] { knot };
            var hovered = new List<Collider2D>();
            glue.onHoverCollisionsEvt.AddListener(() => hovered.Add(glue.currentCollider));
            glue.gameObject.SetActive(true);

            // Screen (568, 200) is world (0, -1.84), away from the knot, so no hover is raised.
            run.Do("wait 0.1", "drag /Canvas/Glue 568 200", "wait 0.5");
            Assert.Empty(hovered);
            Assert.False(knot.enabled);   // the target takes hovers only while the tool is dragged
            // Screen (768, 384) is the knot's centre.
            run.Do("drag /Canvas/Glue 768 384", "wait 0.5");
            Assert.NotEmpty(hovered);
            Assert.All(hovered, c => Assert.Same(knot, c));
            Assert.False(knot.enabled);
        }
    }

    [Fact]
    public void SpriteToolDraggedOntoItsColliderRaisesHoverOnce()
    {
        using (Run run = new Run(false))
        {
            Bench();
            BoxCollider2D bag = new GameObject("Bag").AddComponent<BoxCollider2D>();
            bag.transform.position = new Vector3(2, 0, 0);
            // The hanger starts at world (-3, 0), which is screen (268, 384).
            SpriteCollisionTriggerTool hanger = SpriteTool<SpriteCollisionTriggerTool>("Hanger", -3, 0);
            hanger.cols = new Collider2D[] { bag };
            // With sendHoverOnce set, hovered must end with exactly one entry.
            hanger.sendHoverOnce = true;
            var hovered = new List<Collider2D>();
            hanger.onHover.AddListener(() => hovered.Add(hanger.hoverCollider2D));
            hanger.gameObject.SetActive(true);

            run.Do("wait 0.1");
            run.Do(Mouse(268, 384, 568, 384));
            Assert.Empty(hovered);
            Near(0, 0, hanger.transform);   // left where it was dropped
            run.Do(Mouse(568, 384, 768, 384));
            Assert.Equal(new[] { (Collider2D)bag }, hovered);
            Assert.False(bag.enabled);
        }
    }

    [Fact]
    public void SpriteDragStartsOnlyOnItsOwnSpriteAndNotUnderTheUi()
    {
        using (Run run = new Run(false))
        {
            Transform canvas = Bench();
            SpriteDragTool comb = SpriteTool<SpriteDragTool>("Comb", 0, 0);
            comb.dragZone = new GameObject("Zone").AddComponent<BoxCollider2D>();   // 1 x 1 round the origin, behind
            // z 1 puts the zone behind the comb, which is at z 0.
            comb.dragZone.transform.position = new Vector3(0, 0, 1);
            int starts = 0;
            comb.onDragStart.AddListener(() => starts++);
            comb.gameObject.SetActive(true);

            run.Do("wait 0.1");
            // The press is at world (-1, 0), outside the comb's 1 x 1 box.
            run.Do(Mouse(468, 384, 468, 300));   // pressed beside it
            Assert.Equal(0, starts);
            run.Do(Mouse(568, 384, 900, 100));   // dragged far: held in the zone
            Assert.Equal(1, starts);
            // Screen (900, 100) is world (3.32, -2.84), and the comb is held at the zone's corner
            // (0.5, -0.5).
            Near(0.5f, -0.5f, comb.transform);

            GameObject bar = new GameObject("Bar");   // a toolbar over the comb
            bar.AddComponent<RectTransform>();
            bar.AddComponent<Image>();
            bar.transform.SetParent(canvas, false);
            // The press is at world (0.32, -0.24), on the comb where it now sits but also inside
            // the bar's default 100 px Image, so no drag starts.
            run.Do(Mouse(600, 360, 568, 384));
            Assert.Equal(1, starts);
        }
    }

    // a toolbar tool locked for a video, as a level's first bar holds it
    static BaseTool LockedTool()
    {
        // Each call builds a new Bench, because it is called again after each host restart.
        Transform canvas = Bench();
        BaseTool tool = UiTool<BaseTool>(canvas, "Tool", -400);
        tool.lockType = BaseTool.LockType.Video;
        tool.adUnlockSprite = Resources.Load<Sprite>("comm/lock_video");
        tool.gameObject.SetActive(true);
        return tool;
    }

    [Fact]
    public void LockedToolStaysLockedWhileUnpaid()
    {
        using (Run run = new Run(false))
        {
            BaseTool tool = LockedTool();
            int starts = 0;
            tool.onToolStart.AddListener(() => starts++);
            // The look command prints whether lockImg is shown.
            run.Do("wait 0.1", "look /Canvas/Tool/lockImg", "drag /Canvas/Tool 568 384", "wait 0.5");
            run.Saw("[look] /Canvas/Tool/lockImg: shown");
            Assert.Equal(0, starts);

            run.Do("click /Canvas/Tool", "wait 2");
            run.Saw("[prefab] MiniIapPopup");
            run.Do("click /Canvas/MiniIapPopup(Clone)/Container/BtnVideo", "wait 1",
                   "click /Canvas/MiniIapPopup(Clone)/Container/MiniLvOrDecoa/BtnAllLevel", "wait 1");
            run.Saw("[sdk] reward ad not ready");
            run.Saw("[sdk] purchase all_level: failed");
            // The host is restarted without Start, as this Run was made with start off; the bench
            // and tool are rebuilt below.
            run.host.Restart();   // the game opened again
            tool = LockedTool();
            tool.onToolStart.AddListener(() => starts++);
            run.Do("wait 0.1", "drag /Canvas/Tool 568 384", "wait 0.5");
            // Still unpaid after the restart, so the drag stays disabled and no start fires.
            Assert.False(tool.drager.enabled);
            Assert.Equal(0, starts);

            PluginManager.Instance.iapPlugin.payAll = true;   // the player pays for all levels
            // With payAll on, the all-levels purchase succeeds, and the restart below shows it was
            // saved.
            run.Do("click /Canvas/Tool", "wait 2", "click /Canvas/MiniIapPopup(Clone)/Container/MiniLvOrDecoa/BtnAllLevel", "wait 1");
            run.host.Restart();
            tool = LockedTool();
            tool.onToolStart.AddListener(() => starts++);
            run.Do("wait 0.1", "look /Canvas/Tool/lockImg", "drag /Canvas/Tool 568 384", "wait 0.5");
            run.Saw("[look] /Canvas/Tool/lockImg: not shown");
            // starts counts across all three tool instances, so 1 means only the paid tool
            // started.
            Assert.Equal(1, starts);
        }
    }

    [Fact]
    public void IconButtonVideoUnlockLastsADay()
    {
        using (Run run = new Run(false))
        {
            Bench();
            // Saves the video-unlock time savedHoursAgo hours in the past under icon_Hat, then
            // builds and activates a video-locked icon named Hat and lets it run a frame.
            Button Icon(long savedHoursAgo)
            {
                PlayerPrefs.SetString("icon_Hat", System.DateTime.Now.AddHours(-savedHoursAgo).Ticks.ToString());
                GameObject go = new GameObject("Hat");
                go.SetActive(false);
                go.transform.SetParent(GameObject.Find("Canvas").transform);
                ToolIconButton icon = go.AddComponent<ToolIconButton>();
                icon.lockType = ToolIconButton.LockType.Video;
                Button button = go.AddComponent<Button>();
                go.SetActive(true);
                run.Do("wait 0.1");
                return button;
            }
            // 23 hours ago is within a day, so the button stays interactable; 25 hours ago is past
            // a day, so it does not.
            Assert.True(Icon(23).interactable);
            Object.Destroy(GameObject.Find("Hat"));
            Assert.False(Icon(25).interactable);
        }
    }
}

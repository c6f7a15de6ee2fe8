/*
 * Builds each level-scene widget on fresh GameObjects inside a Run, drives time and input through
 * run.Do command strings ("wait", "drag", "click", "mouse"), then asserts on positions, sprites,
 * flags and click counts. The helpers are shared by the tests: Ui makes an inactive RectTransform
 * child so that fields can be set before a widget is activated, and Frame reads a sprite's texture
 * name for comparison. Each test except the last owns its Run in a using block; BezierPath is
 * called directly with no Run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The widgets of the level scenes (carousel, frame animations, progress bar, eye, line), each on objects built here
/// as its scene would hold them, driven through the host: drags, clicks, mouse and frames.
/// </summary>
public class WidgetTests
{
    /// <summary>
    /// Every test but the Bezier one calls this before building. Click and drag paths below start
    /// at /Canvas, and the UITouch test looks the parent up by that name.
    /// </summary>
    static Transform Canvas() { return Run.Bench(); }

    static GameObject Ui(string name, Transform parent, float x = 0)
    {
        GameObject go = new GameObject(name);
        // Inactive on creation so the caller can add components and set their fields before Unity
        // runs their Awake and OnEnable; each test activates the object itself, and activating
        // first would start a widget with unset fields.
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        // worldPositionStays false keeps the local position set next in the parent's space.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, 0, 0);
        return go;
    }

    /// <summary>
    /// Null-safe; the frame-animation tests compare frames by texture name, while the UITouch test
    /// compares sprite names instead.
    /// </summary>
    static string Frame(Sprite sprite) { return sprite != null ? sprite.texture.name : null; }

    [Fact]
    public void LoopViewSwipesAHintThenWrapsSnapsAndCentresAClickedItem()
    {
        using (Run run = new Run(false))
        {
            GameObject view = Ui("Loop", Canvas());
            Transform content = Ui("Content", view.transform).transform;
            content.gameObject.SetActive(true);
            LoopView loop = view.AddComponent<LoopView>();
            // Six items are placed 200 apart at x 0, 200, ..., 1000, matching ItemWidth, so a drag
            // of 1.65 items is 330 units.
            loop.ItemWidth = 200;
            loop.Content = content;
            loop.Tips = Ui("Tips", view.transform);
            for (int i = 0; i < 6; i++)
            {
                GameObject item = Ui("Item" + i, content, i * 200);
                item.AddComponent<Image>();
                // item is declared inside the loop body, so each listener captures its own item
                // and not the last one.
                item.AddComponent<Button>().onClick.AddListener(() => loop.OnClickPositionCheck(item.transform));
                item.AddComponent<ToolIconButton>();
                item.SetActive(true);
            }
            view.SetActive(true);
            ToolIconButton item4 = content.Find("Item4").GetComponent<ToolIconButton>();

            // At 1.5 s the automatic hint swipe is under way, with content more than 100 to the
            // left and item buttons disabled; by 4.5 s it is back at 0.
            run.Do("wait 1.5");
            Assert.True(content.localPosition.x < -100);     // the hint swipe, items off
            Assert.False(item4.enabled);
            run.Do("wait 3");
            Assert.Equal(0, content.localPosition.x, 1);
            Assert.True(loop.Tips.activeSelf && item4.enabled);

            // a drag left by 1.65 items: Item0 wraps round to the end, the row snaps to whole items (Item3 in the centre)
            run.Do("drag /Canvas/Loop/Content/Item2 638 384", "wait 1");
            Assert.False(loop.Tips.activeSelf);
            Assert.Equal("Item1", content.GetChild(0).name);
            Assert.Equal("Item0", content.GetChild(5).name);
            // Child i sits at (i-1)*200: Item1 at -200, Item2 at 0, Item3 at 200, and the wrapped
            // Item0 at 800.
            for (int i = 0; i < 6; i++)
                Assert.Equal((i - 1) * 200, content.GetChild(i).localPosition.x, 0.2f);
            Assert.Equal(200, content.Find("Item3").localPosition.x, 0.2f);

            // a click on the item right of the centre slides it in; a click on the centred one moves nothing
            run.Do("click /Canvas/Loop/Content/Item4", "wait 0.1");
            // 0.1 s in, the slide is running, and both the item's button and dragging stay off
            // until it ends.
            Assert.False(item4.enabled || loop.CanDrag);
            run.Do("wait 2");
            // Item4 was child 3 at 400 and ends at 200, where Item3 was, so the row moved by
            // exactly one item.
            Assert.Equal(200, content.Find("Item4").localPosition.x, 0.2f);
            Assert.True(item4.enabled && loop.CanDrag);
            run.Do("click /Canvas/Loop/Content/Item4", "wait 1");
            Assert.Equal(200, content.Find("Item4").localPosition.x, 0.2f);
            Assert.True(item4.enabled && loop.CanDrag);
        }
    }

    [Fact]
    public void UITouchSpriteAnimShowsTheNextFrameOnEachPress()
    {
        using (Run run = new Run(false))
        {
            Canvas();
            GameObject go = Ui("Drum", GameObject.Find("Canvas").transform);
            Image image = go.AddComponent<Image>();
            UITouchSpriteAnim anim = go.AddComponent<UITouchSpriteAnim>();
            anim.m_ChangeTarget = image;
            anim.m_FrameList = new[] { "Widget/drum0.png", "Widget/drum1.png" };
            int clicks = 0;
            anim.onTouchClick.AddListener(() => clicks++);
            go.SetActive(true);

            // The first frame shows once the component has started, before any press.
            run.Do("wait 0.1");
            Assert.Equal("Widget/drum0.png", image.sprite.name);
            run.Do("click /Canvas/Drum", "wait 0.1");
            Assert.Equal("Widget/drum1.png", image.sprite.name);
            run.Do("click /Canvas/Drum", "wait 0.1");
            Assert.Equal("Widget/drum0.png", image.sprite.name);   // loops
            // Two presses gave two clicks; a press also plays the common button sound that run.Saw
            // looks for.
            Assert.Equal(2, clicks);
            run.Saw("[sound] UI/button_common");

            anim.m_IsLoop = false;
            // From frame 0 the first press reaches frame 1, and the second finds no next frame
            // without looping; both still raise onTouchClick, bringing clicks to 4.
            run.Do("click /Canvas/Drum", "click /Canvas/Drum", "wait 0.1");
            Assert.Equal("Widget/drum1.png", image.sprite.name);   // stays on the last frame
            // a non-interactable button on the target: no next frame, no click
            GameObject off = Ui("Off", GameObject.Find("Canvas").transform);
            off.AddComponent<Button>().interactable = false;
            UITouchSpriteAnim offAnim = off.AddComponent<UITouchSpriteAnim>();
            offAnim.m_ChangeTarget = off.AddComponent<Image>();
            offAnim.m_FrameList = anim.m_FrameList;
            offAnim.onTouchClick.AddListener(() => clicks++);
            off.SetActive(true);
            // The press on Off leaves clicks at 4 and the sprite on frame 0.
            run.Do("wait 0.1", "click /Canvas/Off", "wait 0.1");
            Assert.Equal("Widget/drum0.png", offAnim.m_ChangeTarget.sprite.name);
            Assert.Equal(4, clicks);
        }
    }

    [Fact]
    public void ImageFrameAnimLoopsItsLoadedFramesWhilePlayable()
    {
        using (Run run = new Run(false))
        {
            GameObject go = Ui("Fish", Canvas());
            Image image = go.AddComponent<Image>();
            // Gives the image a sprite of its own, so the check at 0.03 s can show it is kept
            // while the frames load.
            image.sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one * 0.5f, 100f);
            ImageFrameAnim anim = go.AddComponent<ImageFrameAnim>();
            anim.m_UseLoadFrame = true;
            anim.m_FramesPath = new[] { "Widget/fish0.png", "Widget/fish1.png", "Widget/fish2.png" };
            anim.CanPlay = true;
            go.SetActive(true);

            run.Do("wait 0.03");
            Assert.NotNull(image.sprite);     // its own picture stays until the frames have loaded
            List<string> seen = new List<string>();
            // Cumulative times 0.25, 0.8, 1.3 and 1.8 s fall mid-frame for a change about every
            // 0.5 s, giving frames 0, 1, 2, 0, and frame 1 at 2.3 s.
            foreach (string wait in new[] { "wait 0.22", "wait 0.55", "wait 0.5", "wait 0.5" })
            {
                run.Do(wait);
                seen.Add(Frame(image.sprite));
            }
            Assert.Equal(new[] { "Widget/fish0.png", "Widget/fish1.png", "Widget/fish2.png", "Widget/fish0.png" }, seen);
            run.Do("wait 0.5");
            Assert.Equal("Widget/fish1.png", Frame(image.sprite));

            anim.CanPlay = false;
            run.Do("wait 1");
            anim.CanPlay = true;
            run.Do("wait 0.1");
            Assert.Equal("Widget/fish0.png", Frame(image.sprite));    // stopped: starts again at the first frame
        }
    }

    [Fact]
    public void SpriteFrameAnimPlaysTheFramesItIsGiven()
    {
        using (Run run = new Run(false))
        {
            GameObject go = new GameObject("DecorateLight");
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            SpriteFrameAnim anim = go.AddComponent<SpriteFrameAnim>();
            // as PartyDecoaViewController.ChangeDecoraLight
            anim.SetSprite(new[] { "Level_Party/decoalight/light2.png", "Level_Party/decoalight/light2_shine.png" });

            List<string> seen = new List<string>();
            // CanPlay is never set here, yet samples at 0.25, 0.8 and 1.3 s alternate the two
            // frames.
            foreach (string wait in new[] { "wait 0.25", "wait 0.55", "wait 0.5" })
            {
                run.Do(wait);
                seen.Add(Frame(sr.sprite));
            }
            Assert.Equal(new[] { "Level_Party/decoalight/light2.png", "Level_Party/decoalight/light2_shine.png",
                "Level_Party/decoalight/light2.png" }, seen);

            // frames given in the inspector, with nothing to load, play as they are
            SpriteRenderer given = new GameObject("Light").AddComponent<SpriteRenderer>();
            SpriteFrameAnim still = given.gameObject.AddComponent<SpriteFrameAnim>();
            // Reuses the frames that SetSprite filled in, reversed, so after about 0.55 s the
            // second given frame, light2, is showing.
            still.m_Frames = new[] { anim.m_Frames[1], anim.m_Frames[0] };
            still.CanPlay = true;
            run.Do("wait 0.55");
            Assert.Equal("Level_Party/decoalight/light2.png", Frame(given.sprite));
        }
    }

    [Fact]
    public void ProgressBarMovesToTheClampedProgressAndSweepsItsLight()
    {
        using (Run run = new Run(false))
        {
            GameObject go = Ui("ProBar", Canvas());
            ProgressBar bar = go.AddComponent<ProgressBar>();
            bar.bar = (RectTransform)Ui("Bar", go.transform).transform;
            // Lights are placed at x 270; by 0.3 s they have been moved to -270, where the sweep
            // begins, and 1.5 s later they reach 270 again.
            bar.lights = (RectTransform)Ui("Lights", go.transform, 270).transform;
            bar.probar = (RectTransform)Ui("Pro", go.transform).transform;
            // Height 40 must survive; only the width follows progress.
            bar.probar.sizeDelta = new Vector2(30, 40);
            go.SetActive(true);

            // Worked values: bar x is 335 times progress (167.5 at 0.5, 335 at 1); the fill width
            // is 183.5 at 0.5, half of 367, but 30 at 0, its starting width.
            bar.progress = 0.5f;
            run.Do("wait 0.3");
            Assert.Equal(167.5f, bar.bar.anchoredPosition.x, 0.01f);
            Assert.Equal(183.5f, bar.probar.sizeDelta.x, 0.01f);
            Assert.Equal(40, bar.probar.sizeDelta.y, 0.01f);
            Assert.Equal(-270, bar.lights.anchoredPosition.x, 0.01f);   // the light waits 1 s, then sweeps across
            run.Do("wait 1.5");
            Assert.Equal(270, bar.lights.anchoredPosition.x, 0.01f);

            // 3 is read back as 1, so the value is clamped; 0.3 s is enough to reach the new
            // target.
            bar.progress = 3;
            run.Do("wait 0.3");
            Assert.Equal(1, bar.progress);
            Assert.Equal(335, bar.bar.anchoredPosition.x, 0.01f);
            Assert.Equal(367, bar.probar.sizeDelta.x, 0.01f);
            bar.progress = 0;
            run.Do("wait 0.3");
            Assert.Equal(30, bar.probar.sizeDelta.x, 0.01f);
        }
    }

    [Fact]
    public void EyeFollowsAHeldPointerWithinItsRadiusAndSpringsBack()
    {
        using (Run run = new Run(false))
        {
            Canvas();
            GameObject go = new GameObject("Eye");
            go.SetActive(false);
            // The eye's rest position, to which it must return after release.
            go.transform.localPosition = new Vector3(1, 1, 0);
            EyeFollowMouse eye = go.AddComponent<EyeFollowMouse>();
            eye.radiusX = 0.3f;
            eye.radiusY = 0.2f;
            go.SetActive(true);

            // The pointer is held far to one side; after 3 s the eye has moved more than 0.15 but
            // no further than radiusX 0.3 in x and radiusY 0.2 in y, with 1e-4 of slack for float
            // error.
            run.Do("wait 0.1", "mouse 1100 100 down", "wait 3");
            Vector3 moved = go.transform.localPosition - new Vector3(1, 1, 0);
            Assert.True(moved.magnitude > 0.15f);
            Assert.True(Mathf.Abs(moved.x) <= 0.3f + 1e-4f && Mathf.Abs(moved.y) <= 0.2f + 1e-4f);
            // One second after release it is back within 0.001 of rest.
            run.Do("mouse 1100 100 up", "wait 1");
            Assert.True((go.transform.localPosition - new Vector3(1, 1, 0)).magnitude < 0.001f);
        }
    }

    [Fact]
    public void TestLineKeepsItsLineOnItsMovingPoints()
    {
        using (Run run = new Run(false))
        {
            GameObject go = new GameObject("Line");
            go.SetActive(false);
            LineRenderer line = go.AddComponent<LineRenderer>();
            Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
            b.position = new Vector3(2, 1, 0);
            // Position 1 of the LineRenderer must follow b's position, first at (2, 1, 0) and then
            // after b moves.
            go.AddComponent<TestLine>().m_PointList = new[] { a, b };
            go.SetActive(true);

            run.Do("wait 0.1");
            Assert.Equal(new Vector3(2, 1, 0), line.GetPosition(1));
            // The component also sets the line's sorting layer to UI.
            Assert.Equal("UI", line.sortingLayerName);
            b.position = new Vector3(-3, 0, 0);
            run.Do("wait 0.1");
            Assert.Equal(new Vector3(-3, 0, 0), line.GetPosition(1));
        }
    }

    [Fact]
    public void BezierPathRunsSmoothlyThroughEveryPoint()
    {
        List<Vector3> points = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 2, 0), new Vector3(4, 0, 0) };
        // For four control points the curve must have more than 20 samples, include each point
        // within 1e-4 and end exactly on the last.
        List<Vector3> curve = new BezierPath().CreateCurve(points);
        Assert.True(curve.Count > 20);
        foreach (Vector3 p in points)
            Assert.Contains(curve, c => (c - p).magnitude < 1e-4f);
        Assert.Equal(points[3], curve[curve.Count - 1]);
        // no corner at the points: consecutive steps never turn by more than 20 degrees
        for (int i = 2; i < curve.Count; i++)
        {
            Vector3 u = curve[i - 1] - curve[i - 2], v = curve[i] - curve[i - 1];
            // The dot product over both magnitudes is the cosine of the turn between steps; 0.94
            // is just above cos 20°, about 0.9397, so any sharper turn fails.
            Assert.True(u.x * v.x + u.y * v.y + u.z * v.z > 0.94f * u.magnitude * v.magnitude);
        }
    }
}

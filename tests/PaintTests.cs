/*
 * Builds the painting tools by hand on a small bench, drives them with scripted mouse and drag
 * commands through Run, and then reads the painter's render texture pixels, its checker's Progress
 * and the tools' complete events. Bench creates every root inactive and lets each test set fields
 * on painters and tools. Show then activates them all, so Unity's Awake and Start run only on the
 * finished setup. Rows, Held and Path turn lists of screen points into mouse command lines for
 * Run.Do, and the asserts map screen points to canvas pixels with the offset given in the class
 * summary.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The painting tools on a canvas, as a level scene holds them (the level scenes come later, so the test builds the objects):
/// camera, event system, the "Canvas" root with the tools, and a 200x200 painter at world (0,0), so that its pixel (x, y)
/// is at screen pixel (468 + x, 284 + y). Pens are 40x40; the checker's cells are 20 px (10 x 10 of them).
/// </summary>
public class PaintTests
{
    /// <summary>
    /// Opaque primary colours: the channel values 1 and 0 are stored in 8-bit textures without
    /// rounding, so AssertColor's exact comparison can match them.
    /// </summary>
    static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1), Green = new Color(0, 1, 0, 1);

    /// <summary>
    /// Holds the test scene: it owns the root objects it makes, keeps them inactive, and activates
    /// them together in Show once the test has set every field.
    /// </summary>
    class Bench
    {
        /// <summary>
        /// Every object made by Root, in creation order. Show activates exactly these, and UI
        /// objects made by Image come alive through the Canvas root they are parented to.
        /// </summary>
        readonly List<GameObject> m_Roots = new List<GameObject>();
        public readonly Transform canvas;

        /// <summary>
        /// Makes the camera, the event system and the Canvas root in that order. The Canvas's
        /// worldCamera is the camera made here, and the Canvas transform is scaled by 0.01.
        /// </summary>
        public Bench()
        {
            GameObject cam = Root("Main Camera");
            // Camera.main looks cameras up by this tag.
            cam.tag = "MainCamera";
            // Ten units back on z, facing the z = 0 plane where the painters and sprite tools
            // stand.
            cam.transform.position = new Vector3(0, 0, -10);
            Camera c = cam.AddComponent<Camera>();
            Root("EventSystem").AddComponent<EventSystem>();
            GameObject ui = Root("Canvas");
            ui.AddComponent<RectTransform>();
            ui.tag = "Canvas";
            ui.AddComponent<Canvas>().worldCamera = c;
            ui.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            canvas = ui.transform;
        }

        /// <summary>
        /// Creates a named root inactive and records it for Show. Components added to an inactive
        /// object get their Awake only when the object is activated.
        /// </summary>
        GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            m_Roots.Add(go);
            return go;
        }

        /// <summary>
        /// A painter on its own inactive root with a 40x40 white pen and a 200x200 canvas. A
        /// PaintCompleteChecker sits on the same object, and the tests hand it to the tools as
        /// their check.
        /// </summary>
        public RenderTexturePainter Painter(string name, RenderTexturePainter.PaintType type, Texture2D source)
        {
            RenderTexturePainter p = Root(name).AddComponent<RenderTexturePainter>();
            p.paintType = type;
            p.sourceTexture = source;
            p.penTex = Tex(40, 40, Color.white);
            p.canvasWidth = p.canvasHeight = 200;
            p.gameObject.AddComponent<PaintCompleteChecker>();
            return p;
        }

        public Image Image(string name, float x, float y)
        {
            // Not a root: with worldPositionStays false, (x, y) becomes its local position inside
            // the Canvas, and it activates together with the Canvas.
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(canvas, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go.AddComponent<Image>();
        }

        /// <summary>A toolbar tool at UI position (x, y): its Image, UGUIDrag and the tool.</summary>
        public T Tool<T>(string name, float x, float y) where T : BaseTool
        {
            Image img = Image(name, x, y);
            GameObject go = img.gameObject;
            go.AddComponent<UGUIDrag>();
            T tool = go.AddComponent<T>();
            tool.tool_default_Image = img;
            return tool;
        }

        /// <summary>A world sprite tool at (x, y): SpriteRenderer, its 1x1 box collider, SpriteDrag and the tool.</summary>
        public T Sprite<T>(string name, float x, float y) where T : MonoBehaviour
        {
            // A world object rather than a UI one; it is a root, so it stays inactive until Show.
            GameObject go = Root(name);
            go.transform.position = new Vector3(x, y, 0);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<SpriteDrag>();
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Activates the roots in creation order, so the camera, the event system and the Canvas
        /// wake before any painter or sprite made after them.
        /// </summary>
        public void Show()
        {
            foreach (GameObject go in m_Roots) go.SetActive(true);
        }
    }

    /// <summary>
    /// A texture of w*h pixels all set to one colour; the tests use it for pens, sources, masks and
    /// brush colours.
    /// </summary>
    static Texture2D Tex(int w, int h, Color c)
    {
        Texture2D t = new Texture2D(w, h);
        t.SetPixels(Enumerable.Repeat(c, w * h).ToArray());
        return t;
    }

    /// <summary>
    /// Compares r, g, b and a as float arrays with exact equality, so a channel off by any rounding
    /// fails and xUnit reports the differing element.
    /// </summary>
    static void AssertColor(Color want, Color got)
    {
        Assert.Equal(new[] { want.r, want.g, want.b, want.a }, new[] { got.r, got.g, got.b, got.a });
    }

    /// <summary>One held-mouse stroke along rows of the canvas (screen y), each from x 420 to 700; starts 12 px off to pass the 10 px move threshold.</summary>
    static string[] Rows(params int[] ys)
    {
        // ys needs at least one row, otherwise ys[0] throws.
        var xy = new List<int> { 408, ys[0] };
        // Even rows run left to right and odd rows run back, so the held stroke zig-zags.
        // Rows(304, 344) visits (420, 304), (700, 304), (700, 344) and (420, 344). Screen x
        // 420..700 is canvas x -48..232, past both edges of the 200 px painter.
        for (int i = 0; i < ys.Length; i++) xy.AddRange(i % 2 == 0 ? new[] { 420, ys[i], 700, ys[i] } : new[] { 700, ys[i], 420, ys[i] });
        return Path(xy.ToArray());
    }

    /// <summary>Mouse frames with the button held through the screen points (x, y, x, y, ...); Path then releases at the last.</summary>
    static string[] Held(params int[] xy)
    {
        var lines = new List<string>();
        // Builds one held frame per (x, y) pair. xy must have an even length; with an odd count,
        // the final xy[i + 1] is out of range.
        for (int i = 0; i < xy.Length; i += 2) lines.Add("mouse " + xy[i] + " " + xy[i + 1] + " down");
        return lines.ToArray();
    }

    static string[] Path(params int[] xy)
    {
        // Reuses the last pair for the release frame, so the button comes up where the stroke
        // ends. xy needs at least one pair.
        return Held(xy).Append("mouse " + xy[xy.Length - 2] + " " + xy[xy.Length - 1] + " up").ToArray();
    }

    [Fact]
    public void DragPenRevealsTheSourceAlongTheStroke()
    {
        using (Run run = new Run(false))
        {
            Bench b = new Bench();
            // A Scribble painter over a solid red source. As the asserts read it, stroked pixels
            // show the red source and untouched ones stay transparent.
            RenderTexturePainter painter = b.Painter("Face", RenderTexturePainter.PaintType.Scribble, Tex(200, 200, Red));
            ScribbleTool pen = b.Tool<ScribbleTool>("Pen", -300, 0);
            // In DragPen mode the stroke is made by dragging the tool itself. The next test
            // instead clicks the pen and strokes with plain mouse frames.
            pen.scribbleMode = ScribbleTool.ScribbleMode.DragPen;
            pen.painterCanvas = painter;
            pen.check = painter.GetComponent<PaintCompleteChecker>();
            b.Show();
            // The drop at screen (668, 384) is canvas pixel (200, 100), on the right edge at row
            // 100. The 40 px pen therefore covers the band y 80..120.
            run.Do("wait 0.1", "drag /Canvas/Pen 668 384", "wait 0.5");

            // (100, 100) lies inside the band and (100, 10) lies far below it.
            AssertColor(Red, painter.renderTexture.GetPixel(100, 100));
            Assert.Equal(0f, painter.renderTexture.GetPixel(100, 10).a);
            Assert.Equal(0.2f, pen.check.Progress, 3);   // the 40 px band over 2 of the 10 rows of cells
            // After the drop the tool is back at its toolbar position.
            Assert.Equal(new Vector3(-300, 0, 0), pen.transform.localPosition);
            Assert.Equal(6, painter.GetComponent<MeshFilter>().sharedMesh.triangles.Length);   // its own quad shows the canvas
        }
    }

    [Fact]
    public void MouseStrokesOverHalfGiveHalfProgressAndOverAllFireCompleteOnce()
    {
        using (Run run = new Run(false))
        {
            Bench b = new Bench();
            RenderTexturePainter painter = b.Painter("Face", RenderTexturePainter.PaintType.Scribble, Tex(200, 200, Red));
            ScribbleTool pen = b.Tool<ScribbleTool>("Pen", -400, 0);
            pen.painterCanvas = painter;
            pen.check = painter.GetComponent<PaintCompleteChecker>();
            pen.hand = b.Image("Hand", 0, 0);
            int completes = 0;
            // Counts OnCheckComplete calls, so the test can tell a single completion from repeated
            // ones.
            pen.OnCheckComplete.AddListener(() => completes++);
            b.Show();
            // The pen is clicked first; after that, the strokes are plain mouse frames from Rows.
            run.Do("wait 0.1", "click /Canvas/Pen");
            run.Do(Rows(304, 344, 364));   // brush rows over canvas y 0..100
            // Rows 304, 344 and 364 are canvas y 20, 60 and 80. With the 40 px pen they cover y
            // 0..100, which is 5 of the 10 cell rows, so progress sits near 0.5.
            Assert.InRange(pen.check.Progress, 0.45f, 0.55f);
            Assert.Equal(0, completes);
            // (100, 150) lies above the painted half.
            Assert.Equal(0f, painter.renderTexture.GetPixel(100, 150).a);

            run.Do(Rows(404, 444, 464));   // and over y 100..200
            // Goes over rows that are already painted; completes must still be 1 afterwards.
            run.Do(Rows(304, 464));
            Assert.Equal(1f, pen.check.Progress);
            Assert.Equal(1, completes);
            AssertColor(Red, painter.renderTexture.GetPixel(100, 150));
        }
    }

    [Fact]
    public void CleanToolErasesTheStrokeAndFiresCompleteOnce()
    {
        using (Run run = new Run(false))
        {
            Bench b = new Bench();
            // A Normal painter whose red source shows from the start; the sponge's strokes turn it
            // transparent.
            RenderTexturePainter painter = b.Painter("Mud", RenderTexturePainter.PaintType.Normal, Tex(200, 200, Red));
            ScribbleCleanTool sponge = b.Tool<ScribbleCleanTool>("Sponge", -300, 0);
            sponge.painterCanvas = new[] { painter };
            sponge.penTex = painter.penTex;
            sponge.check = painter.GetComponent<PaintCompleteChecker>();
            // A low completeRate, which two strokes over the middle band reach. The second drag
            // over the same place checks that complete is not raised twice.
            sponge.completeRate = 0.1f;
            int completes = 0;
            sponge.OnCheckComplete.AddListener(() => completes++);
            b.Show();
            run.Do("wait 0.1", "drag /Canvas/Sponge 668 384", "wait 0.5", "drag /Canvas/Sponge 668 384", "wait 0.5");

            // The drag band around canvas y 100 is cleared, while y 10, outside the 40 px band,
            // keeps its red.
            Assert.Equal(0f, painter.renderTexture.GetPixel(100, 100).a);
            AssertColor(Red, painter.renderTexture.GetPixel(100, 10));
            Assert.Equal(1, completes);
            // After the strokes, the painter's isErase flag is off.
            Assert.False(painter.isErase);
        }
    }

    [Fact]
    public void EraserClearsOnlyInitedCanvases()
    {
        using (Run run = new Run(false))
        {
            Bench b = new Bench();
            RenderTexturePainter dirt = b.Painter("Dirt", RenderTexturePainter.PaintType.Normal, Tex(200, 200, Red));
            // dirt is set up for erasing. later has isAutoInit off, and the last assert checks
            // that the eraser's stroke does not init it either.
            dirt.isErase = true;
            RenderTexturePainter later = b.Painter("Later", RenderTexturePainter.PaintType.Normal, Tex(200, 200, Red));
            later.isAutoInit = false;
            EarserTool eraser = b.Tool<EarserTool>("Eraser", -300, 0);
            eraser.painterCanvas = new[] { dirt, later };
            b.Show();
            run.Do("wait 0.1", "drag /Canvas/Eraser 668 384", "wait 0.5");

            // Only the band around y 100 on dirt is cleared.
            Assert.Equal(0f, dirt.renderTexture.GetPixel(100, 100).a);
            AssertColor(Red, dirt.renderTexture.GetPixel(100, 10));
            Assert.False(later.isInited);
        }
    }

    [Fact]
    public void MakeupStrokesAreMergedAndKeepTheEarlierOnes()
    {
        using (Run run = new Run(false))
        {
            Bench b = new Bench();
            // The painter has no source texture and no auto init; the brush supplies the blue
            // through its sourceTex.
            RenderTexturePainter cheek = b.Painter("Cheek", RenderTexturePainter.PaintType.Normal, null);
            cheek.isAutoInit = false;
            MakeupTool brush = b.Tool<MakeupTool>("Brush", -300, 0);
            brush.painterCanvas = cheek;
            brush.sourceTex = Tex(200, 200, Blue);
            brush.penTex = cheek.penTex;
            b.Show();
            run.Do("wait 0.1", "drag /Canvas/Brush 668 384", "wait 0.5");
            // After one stroke at canvas y 100, (100, 175) is still transparent and no temporary
            // canvas object is left in the scene.
            AssertColor(Blue, cheek.renderTexture.GetPixel(100, 100));
            Assert.Equal(0f, cheek.renderTexture.GetPixel(100, 175).a);
            Assert.Null(GameObject.Find("temp paint canvas"));

            run.Do("drag /Canvas/Brush 668 484", "wait 0.5");   // a second stroke, above the first
            // The second drop at (668, 484) is canvas (200, 200), and (100, 175) lies on its way
            // there. The blue still at (100, 100) shows that the first stroke was kept when the
            // second was merged.
            AssertColor(Blue, cheek.renderTexture.GetPixel(100, 175));
            AssertColor(Blue, cheek.renderTexture.GetPixel(100, 100));
            Assert.Equal(0f, cheek.renderTexture.GetPixel(100, 10).a);
        }
    }

    [Fact]
    public void MaskLimitsThePaintAndTheCheckedArea()
    {
        using (Run run = new Run(false))
        {
            Bench b = new Bench();
            RenderTexturePainter lips = b.Painter("Lips", RenderTexturePainter.PaintType.DrawLine, null);
            // A fully transparent mask with only its left half, x 0..99, set to white.
            Texture2D mask = Tex(200, 200, new Color(0, 0, 0, 0));
            for (int y = 0; y < 200; y++) for (int x = 0; x < 100; x++) mask.SetPixel(x, y, Color.white);
            lips.maskTexture = mask;
            // DrawLine has no source here, and the asserts expect penColor on the painted pixels.
            lips.penColor = Green;
            ScribbleTool pen = b.Tool<ScribbleTool>("Pen", -300, 0);
            pen.scribbleMode = ScribbleTool.ScribbleMode.DragPen;
            pen.painterCanvas = lips;
            pen.check = lips.GetComponent<PaintCompleteChecker>();
            b.Show();
            // The band y 80..120 covers 2 of the 10 cell rows. Inside the 5 white columns that is
            // 10 of 50 cells, which gives 0.2.
            run.Do("wait 0.1", "drag /Canvas/Pen 668 384", "wait 0.5");

            // (50, 100) is in the masked half and takes green; (150, 100) is on the same stroke
            // but outside the mask and stays transparent.
            AssertColor(Green, lips.renderTexture.GetPixel(50, 100));
            Assert.Equal(0f, lips.renderTexture.GetPixel(150, 100).a);
            Assert.Equal(0.2f, pen.check.Progress, 3);   // 2 rows of the 5 masked columns
        }
    }

    [Fact]
    public void ColorfulLineChangesHueAlongTheStroke()
    {
        using (Run run = new Run(false))
        {
            Bench b = new Bench();
            RenderTexturePainter p = b.Painter("Paper", RenderTexturePainter.PaintType.DrawColorfulLine, null);
            b.Show();
            // One wait so the painter is set up before Drawing is called directly, with no mouse
            // input.
            run.Do("wait 0.1");
            // Screen x 468..668 at y 384 is canvas row 100 from x 0 to 200, drawn as 21 points 10
            // px apart.
            for (int x = 468; x <= 668; x += 10) p.Drawing(new Vector3(x, 384, 0));
            // EndDraw ends the line before any pixels are read.
            p.EndDraw();
            Color start = p.renderTexture.GetPixel(10, 100), end = p.renderTexture.GetPixel(190, 100);
            Assert.Equal(1f, start.a);
            Assert.Equal(1f, end.a);
            // Both ends are opaque but have different RGB, so the colour changed along the line.
            Assert.NotEqual(new[] { start.r, start.g, start.b }, new[] { end.r, end.g, end.b });
        }
    }

    [Fact]
    public void SpriteBrushOverAllCompletesOnceAndGoesBack()
    {
        using (Run run = new Run(false))
        {
            Bench b = new Bench();
            RenderTexturePainter face = b.Painter("Face", RenderTexturePainter.PaintType.Scribble, Tex(200, 200, Red));
            // A world sprite at (-3, 0); the stroke starts on it at screen (268, 384), the middle
            // row of the canvas.
            SpriteScribbleTool brush = b.Sprite<SpriteScribbleTool>("Brush", -3, 0);
            brush.painters = new[] { face };
            int completes = 0;
            float progress = 0;
            brush.onComplete = () => completes++;
            // Keeps the last value the brush reports.
            brush.onProgress = v => progress = v;
            b.Show();
            run.Do("wait 0.1");
            run.Do(Held(268, 384, 420, 304, 700, 304, 700, 344, 420, 344));   // press on the brush, over canvas y 0..80
            Assert.InRange(progress, 0.45f, 0.55f);   // 4 of 10 rows, + 1 - 0.9
            Assert.Equal(0, completes);

            run.Do(Path(420, 384, 700, 384, 700, 424, 420, 424, 420, 464, 700, 464, 420, 304));   // y 80..200, then on after the end
            run.Do("wait 0.5");
            Assert.Equal(1, completes);
            // Once complete, the brush is back at its start position.
            Assert.Equal(new Vector3(-3, 0, 0), brush.transform.position);
            // Screen y 464 is canvas row 180, and its band y 160..200 includes (100, 180).
            AssertColor(Red, face.renderTexture.GetPixel(100, 180));
        }
    }
}

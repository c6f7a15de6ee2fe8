// The scenes, as Unity's scene files would hold them: one function per scene name builds its objects, components and inspector fields,
// and wires the buttons the inspector would. Objects are built inactive, their fields set, then activated (Awake sees the fields).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Roots (objects without a parent) made by the scene being built. Obj makes each one inactive,
    /// and Build activates them all once the scene function returns, so every Awake sees the fields
    /// the scene has set. Build clears the list first.
    /// </summary>
    static readonly List<GameObject> s_Roots = new List<GameObject>();

    /// <summary>
    /// Finds a static non-public method of Scenes whose name is exactly the scene name and runs it.
    /// For example, "Level_Spa" reaches Level_Spa(). The roots it made are then activated.
    /// </summary>
    public static void Build(string scene)
    {
        // Drops the roots of any earlier build, so only this scene's roots are switched on below.
        s_Roots.Clear();
        // one function per scene, named as the scene (host/Scenes*.cs)
        var build = typeof(Scenes).GetMethod(scene, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        // No method has that name: the scene is logged and nothing is built or activated.
        if (build == null)
        {
            Console.WriteLine("[host] no scene is built for " + scene);
            return;
        }
        // The call has no instance and no arguments, so a scene function must be static and take
        // no parameters.
        build.Invoke(null, null);
        // Activation comes last. A child that was itself set inactive stays hidden when its root
        // turns on, like the Spa view under "Level".
        foreach (GameObject root in s_Roots) root.SetActive(true);
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Transform parent = null, bool ui = false)
    {
        GameObject go = new GameObject(name);
        // Adds the RectTransform before any UI component, so later casts to RectTransform and UI
        // layout work on this object.
        if (ui) go.AddComponent<RectTransform>();
        // Only parent-less objects are deactivated and recorded. A child sits under an inactive
        // root as soon as it is parented, so components added after Obj returns wait for Build to
        // Awake.
        if (parent == null)
        {
            go.SetActive(false);
            s_Roots.Add(go);
        }
        else go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A UI element under the parent at local (x, y) in Canvas pixels. Returns the added component,
    /// e.g. Ui&lt;Button&gt;("BtnNext", t, 480, -80).
    /// </summary>
    static T Ui<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
    {
        GameObject go = Obj(name, parent, true);
        // The position is set after SetParent(parent, false), so x and y are relative to the
        // parent.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go.AddComponent<T>();
    }

    /// <summary>Camera, the "Canvas" root (UI pixels, 0.01 world units each) and the event system every scene has.</summary>
    static Transform Common()
    {
        GameObject cam = Obj("Main Camera");
        cam.tag = "MainCamera";
        // At z -10 the camera sits in front of the z 0 plane that the sprites and the scaled
        // Canvas are on.
        cam.transform.position = new Vector3(0, 0, -10);
        Camera c = cam.AddComponent<Camera>();
        // Orthographic size is half the view height. Here that is 3.84 units up and down, 7.68 in
        // all, which at 0.01 units a pixel is the Canvas's 768 pixels.
        c.orthographicSize = 3.84f;
        Obj("EventSystem").AddComponent<EventSystem>();
        GameObject canvas = Obj("Canvas", null, true);
        canvas.tag = "Canvas";
        canvas.AddComponent<Canvas>().worldCamera = c;
        // One Canvas pixel is 0.01 world units, so the 1136 x 768 Canvas spans 11.36 x 7.68 units.
        canvas.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1136, 768);
        return canvas.transform;
    }

    static UITouchScale Touch(Component button, UnityEngine.Object target, string method, object argument = null)
    {
        // The UITouchScale goes on the button's own object. Its onTouchClick then calls
        // target.method(argument).
        UITouchScale touch = button.gameObject.AddComponent<UITouchScale>();
        touch.onTouchClick.AddPersistentCall(target, method, argument);
        return touch;
    }

    /// <summary>A button (Image + Button) whose click calls target.method(argument).</summary>
    static Button Btn(string name, Transform parent, float x, float y, UnityEngine.Object target, string method, object argument = null)
    {
        Button button = Ui<Button>(name, parent, x, y);
        button.gameObject.AddComponent<Image>();
        // A null target leaves the click unwired, which Opener uses to add its own call
        // afterwards.
        if (target != null) button.onClick.AddPersistentCall(target, method, argument);
        return button;
    }

    /// <summary>A button whose click calls target.method(its own Transform), as a Show...Popup(Transform) opener is wired.</summary>
    static Button Opener(string name, Transform parent, float x, float y, UnityEngine.Object target, string method)
    {
        Button button = Btn(name, parent, x, y, null, null);
        // The argument is the button's own Transform, which exists only once Btn has made it.
        button.onClick.AddPersistentCall(target, method, button.transform);
        return button;
    }

    static SpriteRenderer Sprite(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject go = Obj(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go.AddComponent<SpriteRenderer>();
    }

    static BoxCollider2D Box(Component c, float w, float h)
    {
        BoxCollider2D box = c.gameObject.AddComponent<BoxCollider2D>();
        // The size is in the object's local units: world units for sprites, Canvas pixels for UI.
        box.size = new Vector2(w, h);
        return box;
    }

    /// <summary>A world box (w x h) at (x, y) under the parent: a place the tools are dragged onto.</summary>
    static BoxCollider2D Box(string name, Transform parent, float x, float y, float w, float h)
    {
        GameObject go = Obj(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return Box(go.transform, w, h);
    }

    /// <summary>A bar tool: Image, UGUIDrag with its tip at its centre, the tool script; a CollisionTriggerTool's hover on its targets
    /// calls handler.onHover(the tool), as the inspector wires it.</summary>
    static T Tool<T>(string name, Transform bar, float x, float y, UnityEngine.Object handler = null, string onHover = null,
        params Component[] targets) where T : BaseTool
    {
        Image image = Ui<Image>(name, bar, x, y);
        // The drag tip starts as the tool itself. Levels may repoint triggerPos and dragTarget at
        // a child.
        image.gameObject.AddComponent<UGUIDrag>().triggerPos = image.transform;
        T tool = image.gameObject.AddComponent<T>();
        tool.tool_default_Image = image;
        // Only a CollisionTriggerTool takes targets and a hover call. For other BaseTools the
        // targets are ignored.
        if (tool is CollisionTriggerTool trigger)
        {
            // Reads each target's Collider2D. A target without one leaves a null entry.
            trigger.colliders = Array.ConvertAll(targets, t => t.GetComponent<Collider2D>());
            // The hover call passes the tool itself to the handler.
            if (onHover != null) trigger.onHoverCollisionsEvt.AddPersistentCall(handler, onHover, tool);
        }
        return tool;
    }

    static BasePageManager.Asset[] StreamingTextures(params string[] paths)
    {
        // Every path becomes a Texture2D asset read from StreamingAssets.
        return Array.ConvertAll(paths, p => new BasePageManager.Asset
        {
            folder = BasePageManager.AssetPath.StreamingAssets,
            type = BasePageManager.AssetType.Texture2D,
            path = p
        });
    }

    // ---- scenes ----

    static void Launch()
    {
        Common();
        LaunchPageManager launch = Obj("LaunchPageManager").AddComponent<LaunchPageManager>();
        launch.ios_full_version = "com.comb.makeover.fullversion";
        launch.ios_all_content = "com.comb.makeover.allcontent";
        launch.ios_all_level = "com.comb.makeover.alllevel";
        launch.ios_no_ads = "com.comb.makeover.noads";
        // The Google Play and Amazon product ids reuse the iOS strings, one pair per line.
        launch.gp_full_version = launch.amazon_full_version = launch.ios_full_version;
        launch.gp_all_content = launch.amazon_all_content = launch.ios_all_content;
        launch.gp_all_level = launch.amazon_all_level = launch.ios_all_level;
        launch.gp_no_ads = launch.amazon_no_ads = launch.ios_no_ads;
    }

    static void HomePage()
    {
        Transform canvas = Common();
        HomePageManager home = Obj("HomePageManager").AddComponent<HomePageManager>();
        home.preLoadTextures = StreamingTextures("HomePage/PRIVACY_POLICY.png", "HomePage/RESET.png", "HomePage/RATEUS2.png",
            "HomePage/play2.png", "HomePage/play3.png", "HomePage/StartAnimation1.png", "HomePage/StartAnimation2.png", "HomePage/LogoAnimation.png");
        home.privacyUrl = "https://comb.example/privacy";
        home.bg = Obj("Bg").AddComponent<SpriteRenderer>();
        // Each "new Material" is its own instance, so setting one animation's texture leaves the
        // other two alone.
        home.m_LogoAnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        home.m_StartAnimationMat1 = new Material(Shader.Find("Unlit/Transparent"));
        home.m_StartAnimationMat2 = new Material(Shader.Find("Unlit/Transparent"));
        home.logoAnimator = Ui<Animator>("Logo", canvas, 0, 150);
        home.btnPrivacy = Ui<RawImage>("BtnPrivacy", canvas, -480, 320);
        Touch(home.btnPrivacy, home, "OnClickPrivacy");
        home.btnReset = Ui<RawImage>("BtnReset", canvas, -360, 320);
        Touch(home.btnReset, home, "OnClickReset");
        home.btnRateUs = Ui<RawImage>("BtnRateUs", canvas, 480, 320);
        Touch(home.btnRateUs, home, "OnClickRateus");
        home.btnStore = Ui<RawImage>("BtnStore", canvas, 360, 320);
        // The store click goes to a CommUIButtonController added to the button itself, not to the
        // home page manager.
        Touch(home.btnStore, home.btnStore.gameObject.AddComponent<CommUIButtonController>(), "OnClickStore");
        home.btnPlay = Ui<RawImage>("BtnPlay", canvas, 0, -200);
        Touch(home.btnPlay, home, "OnClickPlay");
        // The particle object under the play button carries both Particle2DUGUI and a
        // ParticleSystem.
        Ui<Particle2DUGUI>("Particle", home.btnPlay.transform).gameObject.AddComponent<ParticleSystem>();
        home.btnArrow = Ui<RawImage>("BtnArrow", canvas, 120, -200);
    }
}

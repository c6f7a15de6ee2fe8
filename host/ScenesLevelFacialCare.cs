// Level 3, Level_FacialCare: what FacialCarePageManager, its UI and view controllers, Cream, Plate and Eyebrow read, and the wiring of
// the tools and buttons that the inspector would hold. The girl slides in to x 0.42 (world units); the tools are in the first bar, left.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Level_FacialCare()
    {
        Transform canvas = LevelCommon();
        FacialCarePageManager page = LevelPage<FacialCarePageManager>();
        page.preLoadTextures = MapAssets(MapStreamingSprites("Level_FacialCare/bg.jpg"), StreamingTextures("Level_FacialCare/lv3body_tex.png"));

        // the view: background, the guitar picture, the zoom container with the girl and the places the tools go to
        FacialCarePageViewController view = Obj("View").AddComponent<FacialCarePageViewController>();
        view.bg = Obj("Bg", view.transform).AddComponent<SpriteRenderer>();
        view.m_GirlMat = new Material(Shader.Find("Unlit/Transparent"));
        view.m_Guitar = Obj("Guitar", view.transform).AddComponent<SpriteRenderer>();
        view.m_Guitar.transform.localPosition = new Vector3(-3, 0.5f, 0);
        BoxCollider2D guitar = Box(view.m_Guitar, 1.2f, 2f);
        view.m_Container = Obj("Container", view.transform).transform;
        view.m_MainRole = Obj("Girl", view.m_Container).transform;
        view.m_MainRole.localPosition = new Vector3(-8, 0, 0);
        Obj("AnimationRoot", view.m_MainRole).AddComponent<Animator>();
        Transform girl = view.m_MainRole;
        BoxCollider2D nose = Box("Nose", girl, 0, 1.1f, 0.4f, 0.3f);
        BoxCollider2D mouth = Box("Mouth", girl, 0, 0.7f, 0.5f, 0.3f);
        BoxCollider2D forehead = Box("Forehead", girl, 0, 2, 2, 0.6f);
        BoxCollider2D face = Box("Face", girl, 0, 1.3f, 1.4f, 1.6f);
        view.m_Sweat = Obj("Sweat", girl).AddComponent<ParticleSystem>();
        view.m_Sweat.transform.localPosition = new Vector3(0, 2, 0);
        view.m_Sweat.Play();
        view.m_Eyelash = Obj("Eyelash", girl).transform;
        view.m_Eyelash.gameObject.AddComponent<SpriteRenderer>();
        view.m_Eyelash.gameObject.SetActive(false);
        view.m_BadyBling = Obj("BadyBling", girl).AddComponent<SpriteRenderer>();
        view.m_BadyBling.gameObject.SetActive(false);

        // the cream on the cheek: rubbing it fades Step1..3
        Cream cream = Box("Cream", girl, 0.9f, 0.2f, 0.5f, 0.5f).gameObject.AddComponent<Cream>();
        cream.layerMask = 1;
        foreach (string step in new[] { "Step1", "Step2", "Step3" }) Obj(step, cream.transform).AddComponent<SpriteRenderer>();

        // the UI: buttons along the top and right edges, the bars at the left edge (anchored positions are from those edges)
        FacialCarePageUIController ui = Ui<FacialCarePageUIController>("UI", canvas);
        Transform top = Ui<RectTransform>("Top", ui.transform, 0, 384), left = Ui<RectTransform>("Left", ui.transform, -568, 0);
        Transform right = Ui<RectTransform>("Right", ui.transform, 568, 0);
        ui.btnHome = Ui<Image>("BtnHome", top, -480, 100).rectTransform;
        Touch(ui.btnHome, ui.btnHome.gameObject.AddComponent<CommUIButtonController>(), "OnClickHomeButton");
        ui.btnStore = Ui<Image>("BtnStore", top, -360, 100).rectTransform;
        Touch(ui.btnStore, ui.btnStore.gameObject.AddComponent<CommUIButtonController>(), "OnClickStore");
        ui.btnMoregame = Ui<Image>("BtnMoregame", top, -240, 100).rectTransform;
        ui.btnProgress = Ui<Image>("BtnProgress", right, 100, 250).rectTransform;
        Touch(ui.btnProgress, ui, "ShowChecklistPopup", ui.btnProgress);
        Image eyelashBtn = Ui<Image>("BtnEyelash", right, -88, 100);
        Touch(eyelashBtn, ui, "ShowMakeEyelashPopup", eyelashBtn.transform);
        for (int i = 1; i <= 3; i++)   // the beans on her face
        {
            Image bean = Ui<Image>("Bean" + i, ui.transform, 80 - 40 * i, 100 + 20 * (i % 2));
            bean.rectTransform.sizeDelta = new Vector2(30, 30);
            Touch(bean, ui, "ShowBeanPopup", bean.transform);
        }
        ui.handTip = Ui<RectTransform>("HandTip", ui.transform);
        Ui<Image>("Image", ui.handTip);
        ui.handTip.gameObject.SetActive(false);
        ui.secondBar = Ui<RectTransform>("SecondBar", left, -120, 0);
        Ui<RectTransform>("Content", Ui<RectTransform>("Viewport", Ui<RectTransform>("ScrollBar", ui.secondBar))).sizeDelta = new Vector2(150, 0);

        // the first bar: 1 to her nose, 2 the empty cup, 3 on her forehead, 4 the spray, 5 to the guitar, 6 the full cup (in the empty
        // one's place), then the foam tube and the Tool6 that takes its place
        ui.firstBar = Ui<RectTransform>("FirstBar", left, -90, 0);
        Ui<Image>("Bg", ui.firstBar);
        CollisionTriggerTool tool1 = Tool<CollisionTriggerTool>("Tool1", ui.firstBar, 0, 250, view, "OnTool1Hover", nose);
        Ui<Image>("Image", Ui<RectTransform>("Paper", tool1.transform, 0, 17.4f));
        Image tissue = Ui<Image>("Tissue", tool1.transform);
        tissue.color = new Color(1, 1, 1, 0);
        tool1.GetComponent<UGUIDrag>().dragTarget = tool1.GetComponent<UGUIDrag>().triggerPos = tissue.transform;
        tool1.onToolStart.AddPersistentCall(ui, "Tool1ShowAnim", tool1.GetComponent<UGUIDrag>());
        CollisionTriggerTool tool2 = Tool<CollisionTriggerTool>("Tool2", ui.firstBar, 0, 150, view, "OnTool2Hover", mouth);
        Ui<Image>("Gai", tool2.transform, 0, 17);
        tool2.onToolStart.AddPersistentCall(ui, "Tool2ShowAnim", tool2.GetComponent<UGUIDrag>());
        ui.m_ToolCupEmpty = tool2.transform;
        CollisionTriggerTool tool3 = Tool<CollisionTriggerTool>("Tool3", ui.firstBar, 0, 50, view, "OnTool3Hover", forehead);
        tool3.onToolStart.AddPersistentCall(view, "OnTool3StartDrag", tool3.GetComponent<UGUIDrag>());
        CollisionTriggerTool tool4 = Tool<CollisionTriggerTool>("Tool4", ui.firstBar, 0, -50, view, "OnTool4Hover", face);
        Obj("Spray", tool4.transform).AddComponent<ParticleSystem>();
        Tool<CollisionTriggerTool>("Tool5", ui.firstBar, 0, -150, view, "OnTool5Hover", guitar);
        CollisionTriggerTool cupFull = Tool<CollisionTriggerTool>("ToolCupFull", ui.firstBar, 0, 150, view, "OnTool6Hover", mouth);
        Transform juice = Ui<Image>("Image", cupFull.transform).transform;
        Ui<Image>("juice_s", juice);
        Ui<Image>("juice_b", juice).gameObject.SetActive(false);
        cupFull.GetComponent<UGUIDrag>().dragTarget = cupFull.GetComponent<UGUIDrag>().triggerPos = juice;
        cupFull.onToolStart.AddPersistentCall(view, "OnTool6StartDrag", cupFull.GetComponent<UGUIDrag>());
        cupFull.gameObject.SetActive(false);
        ui.m_ToolCupFull = cupFull.transform;

        // the foam tube: foam on three points of the face; when full it gives its place to Tool6, which washes the foam off
        FoamTool foam = Tool<FoamTool>("Foam", ui.firstBar, 0, -250);
        foam.foamAddContainer = Obj("Foam", girl).transform;
        foam.foamAddContainer.localPosition = new Vector3(0, 1.3f, 0);
        GameObject prefabs = Obj("Prefabs", view.transform);
        prefabs.SetActive(false);
        foam.foamPrefab = Obj("FoamBubble", prefabs.transform).transform;
        foam.foamPrefab.gameObject.AddComponent<SpriteRenderer>();
        foam.checkData = new ScribbleCheckData { gridSize = new Vector2(30, 30) };
        foam.checkData.checkPoints.AddRange(new[] { new Vector2(-0.4f, 0), new Vector2(0, 0), new Vector2(0.4f, 0) });
        foam.onAddComplete.AddPersistentCall(view, "OnTool1Complete", foam);
        view.foamTool = foam;
        FoamCleanTool tool6 = Tool<FoamCleanTool>("Tool6", ui.firstBar, 0, -250);
        tool6.foamTools = new[] { foam };
        Transform towel = Ui<Image>("Towel", tool6.transform).transform;
        Ui<Image>("Image", towel).gameObject.SetActive(false);
        tool6.GetComponent<UGUIDrag>().dragTarget = tool6.GetComponent<UGUIDrag>().triggerPos = towel;
        tool6.GetComponent<UGUIDrag>().triggerRadius = 0.3f;
        tool6.onToolStart.AddPersistentCall(ui, "Tool6ShowAnim", tool6.GetComponent<UGUIDrag>());
        tool6.gameObject.SetActive(false);

        // the eyebrow plate (off screen right until ShowPlate) takes the torn face mask; the eyebrow shows its UI copy while dragged.
        // Nothing in the level's code shows the mask or the eyebrow (StartTornMask and the plucking have no caller): built inactive.
        view.m_EyebrowPlate = Ui<Image>("EyebrowPlate", ui.transform, 715, 0).rectTransform;
        Plate plate = view.m_EyebrowPlate.gameObject.AddComponent<Plate>();
        BoxCollider2D plateBox = Box(plate, 300, 300);
        GameObject mask = Obj("FaceMask", view.m_Container);
        mask.transform.localPosition = new Vector3(0.42f, 1.3f, 0);
        mask.AddComponent<SpriteRenderer>();
        mask.AddComponent<BoxCollider2D>();
        mask.AddComponent<SpriteDrag>();
        SpriteCollisionTriggerTool maskTool = mask.AddComponent<SpriteCollisionTriggerTool>();
        maskTool.cols = new Collider2D[] { plateBox };
        maskTool.onHover.AddPersistentCall(plate, "OnMaskHover", mask);
        mask.SetActive(false);
        Eyebrow eyebrow = Box("Eyebrow", girl, 0, 1.6f, 0.6f, 0.2f).gameObject.AddComponent<Eyebrow>();
        eyebrow.m_Eyebrow = Obj("Brow", eyebrow.transform).transform;
        eyebrow.m_Eyebrow.gameObject.AddComponent<SpriteRenderer>();
        eyebrow.m_UIDragEyebrow = Ui<Image>("DragEyebrow", ui.transform).rectTransform;
        eyebrow.m_UIDragEyebrow.gameObject.SetActive(false);
        eyebrow.gameObject.AddComponent<SpriteDrag>();
        SpriteDragTool browDrag = eyebrow.gameObject.AddComponent<SpriteDragTool>();
        browDrag.onDragStart.AddPersistentCall(eyebrow, "StartDrag", eyebrow.transform);
        browDrag.onDragEnd.AddPersistentCall(eyebrow, "BackToPosition");
        eyebrow.gameObject.SetActive(false);

        page.uiController = ui;
        page.viewController = view;
    }
}

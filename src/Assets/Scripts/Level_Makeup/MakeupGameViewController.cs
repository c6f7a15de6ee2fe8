/*
 * Runs the makeup level's scene. Init swaps preloaded sprites and a body texture onto the scene,
 * and OnDisable puts the original texture back. When a tool is dragged over a face zone, the
 * matching hover handler blocks input with BlockLayer and tweens the tool through the zone's child
 * points. It then sends the tool home, and a one-shot tween-over callback removes the block and
 * opens the next popup or second bar. Change and Refresh methods apply the chosen eyeshadow,
 * stickers, lashes, lip colour, blusher and hairpin. The first time each STEP flag on
 * MakeupPageManager is claimed, it plays the full-screen particle, the magic sound and
 * CheckLevelComplete.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class MakeupGameViewController : BaseView
{
    [Space]
    public SpriteRenderer m_Bg;
    public AudioClip bgm;
    public Transform m_MainRole;

    public DragonBones.Armature m_MainRoleArmature;

    [Header("眼睛部分")]
    public SpriteRenderer m_LeftEyeShadow;
    public SpriteRenderer m_RightEyeShadow;
    public SpriteRenderer m_OldLeftEyelash;
    public SpriteRenderer m_OldRightEyelash;
    public SpriteRenderer m_Eyelash;
    public SpriteRenderer leftSticker;
    public SpriteRenderer rightSticker;
    public SpriteRenderer m_Hairpin;
    public Transform eyeContainer;
    public Transform mouthContainer;

    public Transform m_Rope;
    public LineRenderer m_RopeLineRander;

    [Header("腮红部分")]
    public SpriteRenderer m_Blusher;
    /// <summary>
    /// Smoke colours for the blusher brush particles, indexed by m_CurrentSmokeColorIndex, which
    /// must stay inside this array when PlayBlusherAnim runs.
    /// </summary>
    public Color[] m_SmokeColor;

    [Header("嘴巴部分")]
    public SpriteRenderer m_Mouth;

    [Header("工具")]
    public GameObject m_BlusherBoxEmptyTool;
    public GameObject m_BlusherBoxFullTool;

    [Space]
    public Material m_GirlAnimMat;
    /// <summary>
    /// Texture the shared material had before Init replaced it, so OnDisable can restore it.
    /// </summary>
    private Texture  m_CachedGirlAnimTex;

    /// <summary>
    /// Each entry pairs a renderer with the key of its sprite in BasePageManager.loadedSprite,
    /// applied once in Init.
    /// </summary>
    public SpriteRendererInfo[] m_SpriteRenddererList;


    private Transform m_CurrentBlusher;
    private int m_CurrentSmokeColorIndex = 0;

    /// <summary>
    /// Added to every eyelash waypoint, so the tool's position sits offset by (0.383, 0.24) from
    /// each point it traces.
    /// </summary>
    private static Vector3 EyelashAnimOffset = new Vector3(0.383f, 0.24f);

    /// <summary>
    /// Counts OnDrierHover calls; it resets to 0 every 90 calls, when the hair advances one stage.
    /// </summary>
    private int m_hoverHairTick = 0;
    /// <summary>
    /// Current hair stage, starting at 1; ShowHair only acts on stages 2 and 3.
    /// </summary>
    private int m_hairShowIndex = 1;


    public void Showbella()
    {
        
    }


    /// <summary>
    /// Must run before the scene is shown, because every sprite and the body texture come from
    /// BasePageManager's preloaded tables by path key.
    /// </summary>
    public void Init()
    {
        m_Bg.sprite = BasePageManager.loadedSprite["Level_Makeup/bg.jpg"];

        // 替换女孩的mat
        m_CachedGirlAnimTex = m_GirlAnimMat.mainTexture;
        m_GirlAnimMat.mainTexture = BasePageManager.loadedTexture2D["Level_Makeup/lv2body_tex.png"];


        for (int i = 0; i < m_SpriteRenddererList.Length; i++)
        {
            m_SpriteRenddererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRenddererList[i].m_ImageName];
        }

        // The drier rope stays hidden until a drag starts (ShowRope).
        m_RopeLineRander.enabled = false;
    }


    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }


    public void OnHoverEyeshadowZone(CollisionTriggerTool tool)
    {
        // The tool component and dragging are both turned off so the zone can't retrigger the
        // handler and the player can't grab the tool during the scripted strokes.
        tool.enabled = false;
        tool.SetDragEnable(false);
        var sequence = DOTween.Sequence();
        var colliderTransform = tool.currentCollider.transform;
        // The collider must have at least four children; the tool visits children 0 to 3 in order,
        // 0.4 s each, for 1.6 s in total.
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(0).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(1).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(2).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(3).position, 0.4f));

        sequence.Play();
        // Input stays blocked until OnEyeShadowToolBack runs after the return tween.
        BlockLayer.Show("BlockLayer2");

        sequence.OnComplete(()=> 
        {
            // Removing before adding keeps exactly one subscription even if this completion runs
            // again before the callback fired.
            tool.drager.OnTweenOverAction -= OnEyeShadowToolBack;
            tool.drager.OnTweenOverAction += OnEyeShadowToolBack;
            // The callback is attached before BackPosition starts the return, so it fires on that
            // tween's end, and then unsubscribes itself.
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
        });
    }

    void OnEyeShadowToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnEyeShadowToolBack;
        BlockLayer.Remove();

        // The eye popup receives the tool's drag target and later calls RefreshEyeStyle with its
        // selection.
        BasePopUp.Show<MakeupEyePopupController>("MakeupEyePopup", drager.dragTarget);
    }


    /// <summary>
    /// Same scripted four-point stroke as the eyeshadow zone, but it also hides the dragging tip
    /// and ends by showing the blusher icons in the second bar.
    /// </summary>
    public void OnHoverFaceshadowZone(CollisionTriggerTool tool)
    {

        tool.HideDraggingTip();
        tool.enabled = false;
        tool.SetDragEnable(false);
        var sequence = DOTween.Sequence();
        var colliderTransform = tool.currentCollider.transform;
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(0).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(1).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(2).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(3).position, 0.4f));

        sequence.Play();
        BlockLayer.Show("BlockLayer2");

        sequence.OnComplete(()=> 
        {
            tool.drager.OnTweenOverAction -= OnFaceShadowToolBack;
            tool.drager.OnTweenOverAction += OnFaceShadowToolBack;
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
        });
    }

    void OnFaceShadowToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnFaceShadowToolBack;
        BlockLayer.Remove();

        MakeupPageManager.Instance.uiController.ShowSecondBar(MakeupPageManager.Instance.uiController.blusherIcons);
    }




    /// <summary>
    /// Unlike the stroke zones, the bag tool makes a single 0.4 s move onto the collider's own
    /// position, then returns and opens the bag popup from OnBagToolBack.
    /// </summary>
    public void OnHoverBagZone(CollisionTriggerTool tool)
    {
        tool.HideDraggingTip();
        tool.enabled = false;
        tool.SetDragEnable(false);
        var sequence = DOTween.Sequence();
        var colliderTransform = tool.currentCollider.transform;
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.position, 0.4f));
        sequence.Play();

        BlockLayer.Show("BlockLayer2");

        sequence.OnComplete(()=> 
        {
            tool.drager.OnTweenOverAction -= OnBagToolBack;
            tool.drager.OnTweenOverAction += OnBagToolBack;
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
        });
    }

    void OnBagToolBack(UGUIDrag drager)
    {

        drager.OnTweenOverAction -= OnBagToolBack;
        BlockLayer.Remove();
        MakeupPageManager.Instance.uiController.ShowBagPopup(drager.transform);
    }



    /// <summary>
    /// An index of -1 leaves that part unchanged, so shadow and sticker can be updated
    /// independently. Both eyes always take the popup's current sprite, placed at default local
    /// positions unless the index has its own override. For example, shadowIndex 13 puts the left
    /// shadow at (1.245, 9.239) and the right at (-0.083, 9.239). stickIndex 3 has no case, so it
    /// keeps the defaults (-0.335, -0.777) and (0.942, -0.838).
    /// </summary>
    public void RefreshEyeStyle(MakeupEyePopupController ctr,int stickIndex,int shadowIndex)
    {
        //设置眼影
        if(shadowIndex != -1)
        {
            m_LeftEyeShadow.sprite = ctr.m_EyeShadow.sprite;
            m_RightEyeShadow.sprite = ctr.m_EyeShadow.sprite;
            Vector3 leftP = new Vector3(1.206f, 9.192f, -0.026f);
            Vector3 rightP = new Vector3(-0.02899f, 9.192f, -0.026f);
            switch (shadowIndex)
            {
                case 13:
                    leftP = new Vector3(1.245f, 9.239f, -0.026f);
                    rightP = new Vector3(-0.083f, 9.239f, -0.026f);
                    break;
                case 14:
                    leftP = new Vector3(1.227f, 9.239f, -0.026f);
                    rightP = new Vector3(-0.05f, 9.239f, -0.026f);
                    break;
            }
            m_LeftEyeShadow.transform.localPosition = leftP;
            m_RightEyeShadow.transform.localPosition = rightP;
            
            
        }
        if(stickIndex != -1)
        {
            leftSticker.sprite = ctr.stick.sprite;
            rightSticker.sprite = ctr.stick.sprite;
            Vector3 leftP = new Vector3(-0.335f,-0.777f,-0.026f);
            Vector3 rightP = new Vector3(0.942f,-0.838f,-0.026f);
            switch (stickIndex)
            {
                case 2:
                    leftP = new Vector3(-0.074f,-0.724f,-0.026f);
                    rightP = new Vector3(0.712f,-0.784f,-0.026f);
                    break;
                case 5:
                    leftP = new Vector3(-0.339f,-0.576f,-0.026f);
                    rightP = new Vector3(0.916f,-0.661f,-0.026f);
                    break;
                case 6:
                    leftP = new Vector3(0.353f,-0.678f,-0.026f);
                    rightP = new Vector3(0.925f,-0.757f,-0.026f);
                    break;
                case 7:
                    leftP = new Vector3(-0.315f,-0.659f,-0.026f);
                    rightP = new Vector3(0.972f,-0.709f,-0.026f);
                    break;
                case 8:
                    leftP = new Vector3(-0.232f,-0.814f,-0.026f);
                    rightP = new Vector3(0.853f,-0.863f,-0.026f);
                    break;
                case 9:
                    leftP = new Vector3(-0.441f,-0.748f,-0.026f);
                    rightP = new Vector3(1.045f,-0.811f,-0.026f);
                    break;
                case 11:
                    leftP = new Vector3(-0.270f,-0.624f,-0.026f);
                    rightP = new Vector3(0.908f, -0.684f,-0.026f);
                    break;
                case 12:
                    leftP = new Vector3(-0.385f,-0.72f,-0.026f);
                    rightP = new Vector3(1.024f, -0.782f,-0.026f);
                    break;
                case 13:
                    leftP = new Vector3(-0.303f,-0.646f,-0.026f);
                    rightP = new Vector3(1.007f, -0.663f,-0.026f);
                    break;
            }
            leftSticker.transform.localPosition = leftP;
            rightSticker.transform.localPosition = rightP;

        }
    

        // Children are gathered into a list first, because destroying them while walking
        // childCount would shift the indices and skip every other child.
        List<GameObject> children = new List<GameObject>();

        for (int i = 0; i < eyeContainer.childCount; i++)
        {
            children.Add(eyeContainer.GetChild(i).gameObject);
        }

        for (int i = 0; i < children.Count; i++)
        {
            GameObject.DestroyImmediate(children[i]);
        }
        
        // The popup's eye container must hold a child named Diamods, or the next line throws.
        var diamodTran = ctr.eyeContainer.Find("Diamods");

        // The popup's own diamond renderers are changed in place, with sorting reset and
        // Collider2D and SpriteDrag removed, so the clones below come out as plain, non-draggable
        // decorations in the scene's default sorting.
        var srs = diamodTran.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (var s in srs)
        {
            s.sortingLayerName = "Default";
            s.sortingOrder = 0;
            GameObject.DestroyImmediate(s.GetComponent<Collider2D>());
            GameObject.DestroyImmediate(s.GetComponent<SpriteDrag>());
        }

        // The first copy is mirrored with x scale -1 and placed at x = 2.52; the second is
        // unmirrored at x = -2.52. Each call clears the container first, so only these two copies
        // remain.
        var t = GameObject.Instantiate(diamodTran);
        t.parent = eyeContainer;
        t.localScale = new Vector3(-1f,1f,1f);
        t.localPosition = new Vector3(2.52f,1.05f,-0.03f);
        t.localRotation = Quaternion.Euler(0,0,0);

        t = GameObject.Instantiate(diamodTran);
        t.parent = eyeContainer;
        t.localScale = Vector3.one;
        t.localPosition = new Vector3(-2.52f,1.05f,-0.03f);
        t.localRotation = Quaternion.Euler(0,0,0);

        // STEP_2 is claimed once; later refreshes only play the shiny sound.
        if(!MakeupPageManager.Instance.STEP_2)
        {
            MakeupPageManager.Instance.quanpingParticle.Play();
            MakeupPageManager.Instance.STEP_2 = true;
            MakeupPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        MakeupPageManager.Instance.togetherParticle.transform.position = new Vector3(0.71f, 1.51f, 0f);
        MakeupPageManager.Instance.togetherParticle.Play();
    }

    /// <summary>
    /// Eight-point stroke for the lash tool, so the collider needs children 0 to 7. It takes 3.2 s
    /// at 0.4 s per point, with each point shifted by EyelashAnimOffset.
    /// </summary>
    public void OnHoverEyelashZone(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;
        var sequence = DOTween.Sequence();
        var colliderTransform = tool.currentCollider.transform;
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(0).position+ EyelashAnimOffset, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(1).position+ EyelashAnimOffset, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(2).position+ EyelashAnimOffset, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(3).position+ EyelashAnimOffset, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(4).position + EyelashAnimOffset, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(5).position + EyelashAnimOffset, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(6).position + EyelashAnimOffset, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(7).position + EyelashAnimOffset, 0.4f));

        sequence.Play();

        BlockLayer.Show("BlockLayer2");

        sequence.OnComplete(()=>
        {
            tool.drager.OnTweenOverAction -= OnEyelashToolBack;
            tool.drager.OnTweenOverAction += OnEyelashToolBack;
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;

        });
    }

    void OnEyelashToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnEyelashToolBack;
        BlockLayer.Remove();
        MakeupPageManager.Instance.uiController.ShowEyelashSecondBar();
    }

    /// <summary>
    /// The index forms the asset path; index 5 gives Level_Makeup/Eyelash/eyelash5.png. All lashes
    /// share one local position except index 2, which sits higher at y = 9.29 instead of 9.163.
    /// </summary>
    public void ChangeEyelash(int index)
    {
        string lvImage ="Level_Makeup/Eyelash/eyelash" + index + ".png";

        StartCoroutine(LoadSpriteAndReplace(lvImage,m_Eyelash));
        Vector3 pos = new Vector3(0.584f,9.163f,-0.0314f);
        switch (index)
        {
            case 2:
                pos.y = 9.29f;
                break;
        }
        m_Eyelash.transform.localPosition = pos;


        MakeupPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.75f, 0.69f, 0f);
        MakeupPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        // Sets the pool that PlayRandomSound then picks from.
        GamePageManager.gamePageInstance.SetSounds("Common/nice", "Common/amazing", "Common/lovely");
        GamePageManager.gamePageInstance.PlayRandomSound();
    }


    /// <summary>
    /// Four-point lipstick stroke; the collider needs children 0 to 3. It ends in
    /// OnLipstickToolBack, which opens the lip colour bar.
    /// </summary>
    public void OnHoverMouthZone(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;
        var sequence = DOTween.Sequence();
        var colliderTransform = tool.currentCollider.transform;
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(0).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(1).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(2).position, 0.4f));
        sequence.Append(tool.drager.dragTarget.DOMove(colliderTransform.GetChild(3).position, 0.4f));

        sequence.Play();

        BlockLayer.Show("BlockLayer2");
        
        sequence.OnComplete(()=>
        {
            tool.drager.OnTweenOverAction -= OnLipstickToolBack;
            tool.drager.OnTweenOverAction += OnLipstickToolBack;
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;

        });


    }


    void OnLipstickToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnLipstickToolBack;
        BlockLayer.Remove();
        MakeupPageManager.Instance.uiController.ShowColorMouthSecondBar();

    }

    /// <summary>
    /// The index forms the mouth sprite path, for example 4 gives
    /// Level_Makeup/Color_Mouth/mouth4.png. No position change or step flag is set here.
    /// </summary>
    public void ChangeMouthColor(int index)
    {
        string lvImage ="Level_Makeup/Color_Mouth/mouth" + index + ".png";

        StartCoroutine(LoadSpriteAndReplace(lvImage,m_Mouth));


        MakeupPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.75f, 0.69f, 0f);
        MakeupPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        GamePageManager.gamePageInstance.SetSounds("Common/perfect", "Common/socute", "Common/nice");
        GamePageManager.gamePageInstance.PlayRandomSound();
    }

    /// <summary>
    /// The tool is moved by a coroutine rather than a sequence; PlayTool4HoverAnim re-enables it
    /// and lifts the input block after the move.
    /// </summary>
    public void OnTool4Hover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
 
        StartCoroutine(PlayTool4HoverAnim(tool));
    }


    IEnumerator PlayTool4HoverAnim(CollisionTriggerTool tool)
    {
        // The 0.5 s wait below matches this tween's duration, so the popup opens only once the
        // tool has arrived.
        tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.5f);
        yield return new WaitForSeconds(0.5f);

        tool.SetDragEnable(true);
        tool.enabled = true;

        tool.drager.BackPosition();
        tool.drager.SetDefaultPosition();


        MakeupPageManager.Instance.uiController.ShowBlusgerPopup(tool.transform);
        BlockLayer.Remove();
    }


    /// <summary>
    /// The scale tween runs alongside the sequence, not inside it, so both take 0.4 s together. The
    /// completion restores default position, rotation, scale and sprite, so the shrink does not
    /// persist.
    /// </summary>
    public void OnTool5Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;
        var sequence = DOTween.Sequence();
        var colliderTransform = tool.currentCollider.transform;
        tool.drager.dragTarget.DOScale(Vector3.one*0.85f, 0.4f);
        sequence.Append(tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.4f));

        sequence.Play();

        BlockLayer.Show("BlockLayer2");

        sequence.OnComplete(()=>
        {
            AudioManager.Instance.PlaySoundEffect("UI/Click");

            // Places the hairpin on the character.
            m_Hairpin.enabled = true;

            tool.drager.BackPosition();
            tool.drager.SetDefaultPosition();
            tool.drager.SetDefaultRotation();
            tool.drager.SetDefaultScale();
            tool.SetDefauleSprite();
            tool.SetDragEnable(true);
            tool.enabled = true;
            // STEP_5 is also claimed by BagComplete, so whichever of the two runs first plays the
            // reward and the other skips it.
            if(!MakeupPageManager.Instance.STEP_5)
            {
                MakeupPageManager.Instance.STEP_5 = true;
                MakeupPageManager.Instance.quanpingParticle.Play();
                MakeupPageManager.Instance.CheckLevelComplete();
                AudioManager.Instance.PlaySoundEffect("UI/magic");

            }
            
            BlockLayer.Remove();
        });
    }



    public void ShowBlusherTips()
    {
        MakeupPageManager.Instance.uiController.ShowHandTip(
            m_BlusherBoxFullTool.transform.position,
            m_Blusher.transform.position,
            1.5f
        );
    }

    /// <summary>
    /// The sprite is swapped but made fully transparent in the replace callback, so the new blusher
    /// only appears when PlayBlusherAnim fades it in. Index 3 loads Level_Makeup/blusher/3.png.
    /// </summary>
    public void ChangeBlusher(int index)
    {

        string lvImage ="Level_Makeup/blusher/" + index + ".png";

        StartCoroutine(LoadSpriteAndReplace(lvImage,m_Blusher,obj =>
        {
            m_Blusher.color = new Color(1f, 1f, 1f, 0f);
        }));

        MakeupPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.75f, 0.69f, 0f);
        MakeupPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        GamePageManager.gamePageInstance.SetSounds("Common/good_job", "Common/perfect", "Common/great", "Common/wow");
        GamePageManager.gamePageInstance.PlayRandomSound();
    }

    /// <summary>
    /// Starts the brush animation that paints the blusher; input stays blocked until that coroutine
    /// ends.
    /// </summary>
    public void OnTool6Hover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
        StartCoroutine(PlayBlusherAnim(tool));
    }

    public void SetCurrentSmokeColorIndex(int index)
    {
        m_CurrentSmokeColorIndex = index;
    }

    /// <summary>
    /// Visits child points P1 to P8 of the blusher renderer in order, so all eight must exist. At
    /// each point it moves for 0.3 s, then puffs smoke for 0.3 s, for 4.8 s in total. Only then
    /// does it fade the blusher to full alpha, empty the box and claim STEP_4 once before sending
    /// the tool back.
    /// </summary>
    public IEnumerator PlayBlusherAnim(CollisionTriggerTool tool)
    {
        var target = tool.drager.dragTarget;

        Transform point = null;

        var p = target.GetComponentInChildren<ParticleSystem>();
        // MainModule is a struct, but setting startColor through it changes the particle system
        // itself.
        var part = p.main;
        part.startColor = m_SmokeColor[m_CurrentSmokeColorIndex];

        for (int i = 1; i <= 8; i++)
        {
            point = m_Blusher.transform.Find("P" + i);
            target.DOMove(point.position, 0.3f);
            // Restarts a one-second scale tween toward 1 at every point.
            target.DOScale( 1,1);
            yield return new WaitForSeconds(0.3f);
            p.Play();
            AudioManager.Instance.PlaySoundEffect("Common/comb_use");
            yield return new WaitForSeconds(0.3f);
            p.Stop();
        }

        m_Blusher.DOFade(1, 0.1f);
        // Swaps the box tool to its empty state, as the counterpart of SetBlusherBoxFull.
        SetBlusherBoxEmpty();


        AudioManager.Instance.PlaySoundEffect("Level_Makeup/wowilikeit");

        if(!MakeupPageManager.Instance.STEP_4)
        {
            MakeupPageManager.Instance.STEP_4 = true;
            MakeupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            MakeupPageManager.Instance.CheckLevelComplete();
        }


        tool.drager.BackPosition();
        tool.drager.SetDefaultPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;
        BlockLayer.Remove();
    }






    #region magic




    /// <summary>
    /// Shares STEP_1 with OnTool1Back, so only the first of the two switches the character pose or
    /// plays the reward.
    /// </summary>
    public void HatComplete()
    {
        if (!MakeupPageManager.Instance.STEP_1)
        {
            // Plays the Change_To_Pose2 state on the first Animator found under the main role.
            m_MainRole.GetComponentInChildren<Animator>().Play("Change_To_Pose2");
            AudioManager.Instance.PlaySoundEffect("Level_Makeup/trendystyle");
            MakeupPageManager.Instance.quanpingParticle.Play();
            MakeupPageManager.Instance.STEP_1 = true;

            MakeupPageManager.Instance.CheckLevelComplete();

             AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
    }

    /// <summary>
    /// Shares STEP_5 with OnTool5Hover; when it wins, it also plays the glass animation state.
    /// </summary>
    public void BagComplete()
    {
        if (!MakeupPageManager.Instance.STEP_5)
        {
            m_MainRole.GetComponentInChildren<Animator>().Play("glass");
            AudioManager.Instance.PlaySoundEffect("Level_Makeup/rocktheparty");
            MakeupPageManager.Instance.STEP_5 = true;
            MakeupPageManager.Instance.quanpingParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            MakeupPageManager.Instance.CheckLevelComplete();
        }
    }


    /// <summary>
    /// The material is a shared reference, so without this the level texture would stay on it after
    /// the view goes away. The guard skips the restore if Init never cached a texture.
    /// </summary>
    private void OnDisable()
    {
        if (m_CachedGirlAnimTex && m_GirlAnimMat)
            m_GirlAnimMat.mainTexture = m_CachedGirlAnimTex;
    }


    #endregion





    #region 总吹风机


    /// <summary>
    /// The drier's particles run only while it is dragged, and the rope is shown so it can follow
    /// the drier.
    /// </summary>
    public void OnDrierStartDrag(UGUIDrag drag)
    {
        
        drag.dragTarget.GetComponentInChildren<ParticleSystem>().Play();

        ShowRope();
        
    }

    public void OnDrierEndDrag(UGUIDrag drag)
    {
        // OnDrierBack hides the rope once the drier's return tween ends and then unsubscribes
        // itself.
        drag.OnTweenOverAction += OnDrierBack;
        drag.dragTarget.GetComponentInChildren<ParticleSystem>().Stop();
    }

    public void OnDrierDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Moves the rope's Start point to the drier's x and y plus (0.24, -0.7), keeping Start's
        // own z.
        m_Rope.Find("Start").position = new Vector3(drag.dragTarget.position.x,drag.dragTarget.position.y,m_Rope.Find("Start").position.z) + new Vector3(0.24f,-0.7f,0f);
    }

    public void ShowRope()
    {
        m_RopeLineRander.enabled = true;
    }

    public void HideRope()
    {
        m_RopeLineRander.enabled = false;
    }



    public void OnDrierBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnDrierBack;
        HideRope();
    }

    /// <summary>
    /// Each hover call adds one tick. At 90 ticks the hair moves up one stage, so stage 2 comes
    /// after 90 calls and stage 3 after 180.
    /// </summary>
    public void OnDrierHover(CollisionTriggerTool tool)
    {
        m_hoverHairTick++;

        if (m_hoverHairTick == 90)
        {
            m_hoverHairTick = 0;
            m_hairShowIndex++;

            ShowHair(m_hairShowIndex);

            // At the final stage the hair zone is deactivated and destroyed so no more hovers
            // arrive. OnTool1Back is queued to award STEP_1 once the drier has flown back.
            if (m_hairShowIndex == 3)
            {
                tool.currentCollider.gameObject.SetActive(false);
                tool.drager.OnTweenOverAction -= OnTool1Back;
                tool.drager.OnTweenOverAction += OnTool1Back;
                Destroy(tool.currentCollider);
            }


        }
    }

    void OnTool1Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool1Back;

        if (!MakeupPageManager.Instance.STEP_1)
        {
            MakeupPageManager.Instance.quanpingParticle.Play();
            MakeupPageManager.Instance.STEP_1 = true;
            MakeupPageManager.Instance.CheckLevelComplete();

            AudioManager.Instance.PlaySoundEffect("UI/magic");
            AudioManager.Instance.PlaySoundEffect("Common/sparkling");
        }
    }

    /// <summary>
    /// Stage 2 swaps the first front and back hair for the second pair. Stage 3 hides the second
    /// pair and shows the final hair slots plus the shiny effect. Any other index does nothing, and
    /// each Find path must exist under the main role.
    /// </summary>
    public void ShowHair(int index)
    {
        switch (index)
        {
            case 2:
                m_MainRole.Find("slots/CustomHair/Fronthair/fronthair1").gameObject.SetActive(false);
                m_MainRole.Find("slots/CustomHair/Backhair/backhair1").gameObject.SetActive(false);
                m_MainRole.Find("slots/CustomHair/Fronthair/fronthair2").gameObject.SetActive(true);
                m_MainRole.Find("slots/CustomHair/Backhair/backhair2").gameObject.SetActive(true);

                break;
            case 3:

                m_MainRole.Find("slots/CustomHair/Fronthair/fronthair2").gameObject.SetActive(false);
                m_MainRole.Find("slots/CustomHair/Backhair/backhair2").gameObject.SetActive(false);
                m_MainRole.Find("slots/fronthair/fronthair").gameObject.SetActive(true);
                m_MainRole.Find("slots/backhair/backhair").gameObject.SetActive(true);
                m_MainRole.Find("slots/shiny").gameObject.SetActive(true);

                break;

        }
    }



    #endregion


    #region 腮红盒


    /// <summary>
    /// Exactly one of the two box tools is active at a time; the full one is the box that can paint
    /// blusher.
    /// </summary>
    public void SetBlusherBoxFull()
    {
        m_BlusherBoxEmptyTool.gameObject.SetActive(false);
        m_BlusherBoxFullTool.gameObject.SetActive(true);
    }

    public void SetBlusherBoxEmpty()
    {
        m_BlusherBoxEmptyTool.gameObject.SetActive(true);
        m_BlusherBoxFullTool.gameObject.SetActive(false);
    }

    #endregion
}

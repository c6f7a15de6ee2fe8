/*
 * Drives the scene-side reactions of the guitar-repair level. Hover handlers run when a dragged
 * CollisionTriggerTool enters a trigger: they lock the tool, play tweens or coroutines on the
 * touched object, then restore the tool. Counters record how many targets of each kind are
 * cleared; at the threshold, a handler is hooked onto the drag's OnTweenOverAction, so the step is
 * credited once the tool has tweened home. Crediting sets a STEP_n flag on
 * RepairGuitarPageManager.Instance, plays the full-screen particle and magic sound, and calls
 * CheckLevelComplete(true); the flag check lets only the first credit through. BlockLayer is shown
 * for the length of most animations and removed at their end.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// 在这里保存关键对象的引用，用于动画播放
/// </summary>
public class RepairGuitarViewController : BaseView
{
    /// <summary>
    /// Background renderer; its sprite is assigned in Init.
    /// </summary>
    [Space]
    public SpriteRenderer bg;
    /// <summary>
    /// Moved to a fixed position once the step-4 notebook animation finishes.
    /// </summary>
    public Transform m_NotebookCollider;
    public SpriteRenderer m_Schoolbag;
    /// <summary>
    /// The interactive guitar: starts crashed with cracks and a broken sling, then receives glue,
    /// sling, wire and paster updates as steps complete.
    /// </summary>
    public Guitar m_Guitar;
    /// <summary>
    /// Second guitar, set up intact with the wire in Init; AddPaster gives it every paster that
    /// m_Guitar gets.
    /// </summary>
    public Guitar m_ScreenShotGuitar;
    /// <summary>
    /// Parent of the Dirty1–Dirty4 children that OnTool5Complete fades out; skipped when
    /// unassigned.
    /// </summary>
    public Transform m_FaceDiry;
    /// <summary>
    /// Faded in by OnTool5Complete when assigned.
    /// </summary>
    public Transform m_Freckle;
    /// <summary>
    /// Instantiated once per eye hover as a moving water drop, and destroyed 1.2 s after being
    /// spawned.
    /// </summary>
    public Transform waterPrefab;
    /// <summary>
    /// Reset at the end of every CheckTool6Complete call.
    /// </summary>
    public FoamTool foamTool;
    public ScribbleCheckData m_FullFaceCheckData;
    public RenderTexturePainter m_CustomPaint;
    public SpriteRenderer m_Sticker;
    /// <summary>
    /// Displays the painted texture; RefreshGuitarStyle destroys its previous sprite and texture
    /// before assigning new ones.
    /// </summary>
    public SpriteRenderer m_CustomPaintSR;
    /// <summary>
    /// Paster applied when tool 4 reaches its target; AddPaster overwrites it, so it always holds
    /// the last paster added.
    /// </summary>
    public GameObject m_DefaultPaster;

    /// <summary>
    /// Cleared-target counters: tears, water, eyes and blood each arm their step handler when the
    /// count reaches exactly 2.
    /// </summary>
    int m_TearCount  =0;
    int m_WaterCount  =0;
    int m_EyeCount    =0;
    int m_BloodCount  =0;
    int m_hoverHairTick = 0;
    int m_hairShowIndex = 0;
    /// <summary>
    /// Cracks sealed by tool 1; STEP_1 is credited at 3 or more.
    /// </summary>
    int m_RemoveCrack = 0;
    /// <summary>
    /// Set only by OnTool4Hover and read by OnTool4Complete, so OnTool4Complete needs an earlier
    /// OnTool4Hover call.
    /// </summary>
    CollisionTriggerTool m_CurrentTool;
    /// <summary>
    /// Set by OnTool5Complete; CheckTool6Complete credits STEP_2 only after this is true.
    /// </summary>
    bool m_Tool5Com = false;

    public void Init()
    {
        // Runs before any sprite below is read from BasePageManager.loadedSprite by its path key.
        StartPreLoad();
       bg.sprite = BasePageManager.loadedSprite["Level_RepairGuitar/bg.jpg"];
 
       // The two broken-sling halves.
       m_Guitar.SetBrokenSling(BasePageManager.loadedSprite["Level_RepairGuitar/Sling_broken1.png"], 
                                BasePageManager.loadedSprite["Level_RepairGuitar/Sling_broken2.png"]);

        // Body, broken overlay and three crack sprites for the crashed state.
        m_Guitar.SetGuitarCrashed(BasePageManager.loadedSprite["Level_RepairGuitar/GuitarBody.png"],
                               BasePageManager.loadedSprite["Level_RepairGuitar/Guitar_broken.png"],
                               BasePageManager.loadedSprite["Level_RepairGuitar/crack1.png"],
                               BasePageManager.loadedSprite["Level_RepairGuitar/crack2.png"],
                               BasePageManager.loadedSprite["Level_RepairGuitar/crack3.png"]);
        
        // The second guitar gets the intact body art instead of the broken one.
        m_ScreenShotGuitar.SetGuitarBoday(BasePageManager.loadedSprite["Level_RepairGuitar/GuitarBody.png"],
                               BasePageManager.loadedSprite["Level_RepairGuitar/Guitar_unbroken.png"]);

        m_ScreenShotGuitar.SetRepairWire(BasePageManager.loadedSprite["Level_RepairGuitar/Wire.png"]);
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// 当拖动的物体进入撕碎的物体触发时调用
    /// </summary>
    public void OnHoverTear(CollisionTriggerTool tool)
    {
        // Each call removes 0.01 alpha. From an opaque start, roughly 90 calls are needed before
        // alpha drops below 0.1 and the piece is cleared.
        SpriteRenderer spriteRenderer = tool.currentCollider.GetComponent<SpriteRenderer>();

        Color color = spriteRenderer.color;
        color.a -= 0.01f;
        spriteRenderer.color = color;
        if(color.a <0.1f)
        {
            RepairGuitarPageManager.Instance.togetherParticle.transform.position =tool.currentCollider.transform.position;
            RepairGuitarPageManager.Instance.togetherParticle.Play();
           AudioManager.Instance.PlaySoundEffect("UI/shiny");
            m_TearCount++;
            // Destroying the object ensures one piece is counted only once.
            Destroy(spriteRenderer.gameObject);

            // The second cleared tear arms Tool2Back. Removing before adding keeps a single
            // subscription, and crediting waits until the drag's tween back ends.
            if(m_TearCount ==2)
            {
               tool.drager.OnTweenOverAction -= Tool2Back;
               tool.drager.OnTweenOverAction += Tool2Back;
            }
        }
    }

    /// <summary>
    /// Same fade-and-clear pattern as OnHoverTear, but two cleared water marks arm Tool3Back and so
    /// STEP_3.
    /// </summary>
    public void OnHoverWater(CollisionTriggerTool tool)
    {
        SpriteRenderer spriteRenderer = tool.currentCollider.GetComponent<SpriteRenderer>();

        Color color = spriteRenderer.color;
        color.a -= 0.01f;
        spriteRenderer.color = color;
        if(color.a <0.1f)
        {
            RepairGuitarPageManager.Instance.togetherParticle.transform.position = (tool.currentCollider.transform.position);
            RepairGuitarPageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            m_WaterCount++;
            Destroy( spriteRenderer.gameObject);

            if(m_WaterCount ==2)
            {
                tool.drager.OnTweenOverAction -= Tool3Back;
               tool.drager.OnTweenOverAction += Tool3Back;
            }
        }
    }

    /// <summary>
    /// Unsubscribes itself first, so one arming credits at most once; STEP_2 also blocks repeats
    /// from the other STEP_2 paths.
    /// </summary>
    void Tool2Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= Tool2Back;
        if(!RepairGuitarPageManager.Instance.STEP_2)
            {
               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_2 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
                
    }

        /// <summary>
        /// STEP_3 counterpart of Tool2Back.
        /// </summary>
        void Tool3Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= Tool3Back;
        if(!RepairGuitarPageManager.Instance.STEP_3)
            {
               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_3 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
                
    }

    /// <summary>
    /// 当拖着胶进入碎吉他的触发区后，动画效果 
    /// </summary>
    public void OnHoverCrashedGuitar(CollisionTriggerTool tool)
    {
        // Disabling drag and the component keeps further trigger events from restarting the glue
        // coroutine while it runs.
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;

        //播放动画，胶水弹到碎吉他上
       AudioManager.Instance.PlaySoundEffect("Level_RepairGuitar/aftershavecream_use"); 
         StartCoroutine(PlayPullGlueAnimation(tool));
    }
    
    /// <summary>
    /// Timing: the 0.4 s move finishes within the 0.6 s wait, so glue appears only after the tool
    /// arrives. After another 0.5 s the glue popup opens and the tool is restored.
    /// </summary>
    IEnumerator PlayPullGlueAnimation(CollisionTriggerTool tool)
    {
        //移动过去，挤出粘胶
        tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position + new Vector3(0.6f, 0.65f), 0.4f);

        yield return new WaitForSeconds(0.6f);

        m_Guitar.SetGlueComout(BasePageManager.loadedSprite["Level_RepairGuitar/Glue.png"]);

        yield return new WaitForSeconds(0.5f);

        // The popup receives the tool's transform.
        RepairGuitarPageManager.Instance.uiController.ShowBigGluePuzzlePopup(tool.transform);

        //回到原位
        tool.drager.BackPosition();
        tool.drager.SetDefaultPosition();
        // Drag and the component are re-enabled only after the tool has been sent back, so it can
        // be picked up again.
        tool.SetDragEnable(true);
        tool.enabled = true;

       yield return new WaitForEndOfFrame();

    }


    /// <summary>
    /// Full-repair sequence. The shank sprite swap runs as a separate coroutine and is not awaited.
    /// After 1 s, ShowUI2 starts on uiController, so that coroutine is owned by the UI object and
    /// not by this view.
    /// </summary>
    public IEnumerator PlayRepairGuitarAnimation()
    {
        RepairGuitarPageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        StartCoroutine(LoadSpriteAndReplace("Level_RepairGuitar/Guitar_unbroken.png", m_Guitar.m_GuitarShank));

        m_Guitar.SetRepairFromCrashed(null);
        
        yield return new WaitForSeconds(1.0f);

       RepairGuitarPageManager.Instance.uiController.StartCoroutine( RepairGuitarPageManager.Instance.uiController.ShowUI2());
    }
    /// <summary>
    /// 当拖着工具1进入碎片的触发区时的动画演示
    /// </summary>
    /// <param name="tool"></param>
    public void OnTool1Hover(CollisionTriggerTool tool)
    {
        // Input is blocked until the end of PlayTool1HoverAnimation, which calls
        // BlockLayer.Remove.
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;

        AudioManager.Instance.PlaySoundEffect("Level_RepairGuitar/aftershavecream_use"); 

        StartCoroutine(PlayTool1HoverAnimation(tool));
    }

    public IEnumerator PlayTool1HoverAnimation(CollisionTriggerTool tool)
    {
        // The collider's ColliderLink points to the crack object, whose child Glue becomes visible
        // during the pass.
        var link = tool.currentCollider.transform.transform.GetComponent<ColliderLink>();

        var glue =link.m_LinkObject.Find("Glue");
        // Visits children P1–P4 in order, each with a 0.3 s move inside a 0.4 s wait. After P2 the
        // glue fades in, so the pass takes 1.6 s before the final 0.6 s fade.
        for(int i =1;i<=4;i++)
        {
            tool.drager.dragTarget.DOMove(tool.currentCollider.transform.Find("P"+i).position + new Vector3(0.65f, 0.6f), 0.3f);
             AudioManager.Instance.PlaySoundEffect("Common/comb_use"); 
            yield return new WaitForSeconds(0.4f);

            if(i == 2)
            {
                AudioManager.Instance.PlaySoundEffect("Common/glue"); 
                glue.gameObject.SetActive(true);
              glue.GetComponent<SpriteRenderer>().DOFade(1.0f,0.5f);
            }
        }

        // Glue and crack fade out together; the 0.6 s wait outlasts the 0.5 s fades.
        glue.GetComponent<SpriteRenderer>().DOFade(0,0.5f);
        link.m_LinkObject.GetComponent<SpriteRenderer>().DOFade(0,0.5f);
        yield return new WaitForSeconds(0.6f);

        tool.SetDragEnable(true);
        tool.enabled = true;
        tool.drager.BackPosition();
        tool.drager.SetDefaultPosition();
        // Hiding the collider prevents the same crack from triggering or counting again.
        tool.currentCollider.gameObject.SetActive(false);
        m_RemoveCrack++;
        // The third sealed crack credits STEP_1. Using >= means further cracks change nothing, and
        // the flag blocks a second credit.
        if(m_RemoveCrack>=3 && !RepairGuitarPageManager.Instance.STEP_1)
        {
               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_1 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
        BlockLayer.Remove();
    }

    /// <summary>
    /// 拖着工具3进入吉他区域
    /// </summary>
    public void OnTool3Hover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");

        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;

        var target = tool.drager.dragTarget;

        StartCoroutine(PlayTool3HoverAnim(tool));
    }

  
  /// <summary>
  /// Moves 0.53 to the left of the collider, then fires two 0.5 s spray bursts 0.5 s apart, each
  /// with its sound. Total time is 2.5 s before the paint popup opens.
  /// </summary>
  public IEnumerator PlayTool3HoverAnim(CollisionTriggerTool tool)
  {
      tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position + new Vector3(-0.53f,0), 0.5f);
      yield return new WaitForSeconds(0.5f);
      AudioManager.Instance.PlaySoundEffect("Common/colorspray_use");
      // Uses the first ParticleSystem under the dragged object.
      tool.drager.dragTarget.transform.GetComponentInChildren<ParticleSystem>().Play();

      yield return new WaitForSeconds(0.5f);

      tool.drager.dragTarget.transform.GetComponentInChildren<ParticleSystem>().Stop();

      yield return new WaitForSeconds(0.5f);
AudioManager.Instance.PlaySoundEffect("Common/colorspray_use");
      tool.drager.dragTarget.transform.GetComponentInChildren<ParticleSystem>().Play();

      yield return new WaitForSeconds(0.5f);

      tool.drager.dragTarget.transform.GetComponentInChildren<ParticleSystem>().Stop();
      
      tool.SetDragEnable(true);
      tool.enabled = true;
      tool.drager.BackPosition();

      // Opens the painting popup for this tool; RefreshGuitarStyle takes a GuitarPaintPopup and
      // credits STEP_3.
      RepairGuitarPageManager.Instance.uiController.ShowGuitarPaintPopup(tool.transform);
      BlockLayer.Remove();
  }

    #region 第5关

      /// <summary>
    /// 拖着工具5去连接碎片
    /// </summary>
    public void OnTool5Hover(CollisionTriggerTool tool)
    {
        // The tool is restored and input unblocked as soon as the wire popup opens. STEP_5 comes
        // later, through the popup's completion callback.
        BlockLayer.Show("BlockLayer2");

        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
        var target = tool.drager.dragTarget;

        target.DOMove(tool.currentCollider.transform.position, 0.3f).OnComplete(()=> 
        {
            WirePopup popup =   RepairGuitarPageManager.Instance.uiController.ShowWirePopup(tool.transform);
            popup.SetCompleteCallBack(()=> 
            {
                // Calls Tool5Complete through the manager's viewController reference.
                RepairGuitarPageManager.Instance.viewController.Tool5Complete();
            });
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
            BlockLayer.Remove();
        });
    }

    /// <summary>
    /// 当拖着工具2进入铁粉触发区后的回调
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverBlood(CollisionTriggerTool tool)
    {
        // The tool shrinks to 0.3 scale while moving onto the mark; the powder animation and the
        // mark fade start on arrival.
        BlockLayer.Show("BlockLayer2");
         tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
        var target = tool.drager.dragTarget;
        var origintoTrigger = tool.drager.orginToTriggerOffset;

        target.DOScale(0.3f, 0.3f);
      
        target.DOMove(tool.currentCollider.transform.position, 0.3f).OnComplete(()=> 
        {
            target.transform.GetComponentInChildren<ParticleSystem>().Play();

             AudioManager.Instance.PlaySoundEffect("Common/comb_use"); 

            StartCoroutine( PlayFacePowderAnim(target));

            var sprite = tool.currentCollider.transform.GetComponent<SpriteRenderer>();

            // The mark fades 0.6 → 0.3 → 0 with 0.8 s holds, 3.4 s in all (three 0.6 s fades plus
            // two 0.8 s pauses), longer than the 2.4 s of waits in PlayFacePowderAnim.
            var seq = DOTween.Sequence();
            seq.Append(sprite.DOFade(0.6f, 0.6f));
            seq.AppendInterval(0.8f);
            seq.Append(sprite.DOFade(0.3f, 0.6f));
            seq.AppendInterval(0.8f);
            seq.Append(sprite.DOFade(0.0f, 0.6f));
            seq.Play();

            seq.OnComplete(()=> 
            {
                 RepairGuitarPageManager.Instance.togetherParticle.transform.position  = tool.currentCollider.transform.position;
                 RepairGuitarPageManager.Instance.togetherParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");

                tool.currentCollider.gameObject.SetActive(false);

                // The second cleared mark arms OnTool5SuccessBack, which credits STEP_5 after the
                // tool returns.
                m_BloodCount++;
                if(m_BloodCount ==2)
                {
                     tool.drager.OnTweenOverAction -= OnTool5SuccessBack;
                     tool.drager.OnTweenOverAction += OnTool5SuccessBack;
                }
                tool.drager.BackPosition();
                tool.SetDragEnable(true);
                tool.enabled = true;
                BlockLayer.Remove();
            });
        });
    }

    /// <summary>
    /// 水粉上脸动画
    /// </summary>
    /// <returns></returns>
    public IEnumerator PlayFacePowderAnim(Transform target)
    {
        //第一次右上
        target.DOScale(0.4f, 0.6f);
       
        // Three pulses: the tool grows to 0.4 over 0.6 s, then shrinks to 0.3 while nudging by
        // (0.1,0.1), (0,-0.1) and (-0.1,0), with a particle burst and sound after each. Every
        // nudge is relative to the position at that moment.
        yield return new WaitForSeconds(0.6f);

        target.DOScale(0.3f, 0.3f);
        target.DOMove(  target.position +new Vector3(0.1f,0.1f),0.2f);
        yield return new WaitForSeconds(0.3f);
        target.transform.GetComponentInChildren<ParticleSystem>().Play();

         AudioManager.Instance.PlaySoundEffect("Common/comb_use"); 

        target.DOScale(0.4f, 0.6f);
       
        yield return new WaitForSeconds(0.6f);

        target.DOScale(0.3f, 0.3f);
        target.DOMove(  target.position +new Vector3(0.0f,-0.1f),0.2f);
        yield return new WaitForSeconds(0.3f);
        target.transform.GetComponentInChildren<ParticleSystem>().Play();

         AudioManager.Instance.PlaySoundEffect("Common/comb_use"); 

        target.DOScale(0.4f, 0.6f);
       
        yield return new WaitForSeconds(0.6f);

        target.DOScale(0.3f, 0.3f);
        target.DOMove(  target.position +new Vector3(-0.1f,0.0f),0.2f);
       target.transform.GetComponentInChildren<ParticleSystem>().Play();

        AudioManager.Instance.PlaySoundEffect("Common/comb_use"); 
    }

    /// <summary>
    /// 当拖着工具2进入眼睛触发区后
    /// </summary>
    public void OnHoverEye(CollisionTriggerTool tool)
    {
        // The tool hovers 0.5 above the collider plus the drag's orginToTriggerOffset.
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
        var target  = tool.drager.dragTarget;
        var origin = tool.drager.orginToTriggerOffset;
        target.DOMove(tool.currentCollider.transform.position +origin +Vector3.up *0.5f, 0.3f).OnComplete(()=> 
        {

            // A water drop spawns at the drag's triggerPos. It fades in over 0.2 s, holds 0.6 s
            // and fades out over 0.2 s, which exactly matches its 1.0 s flight to the eye.
            var upmove    =  GameObject.Instantiate(waterPrefab);
            upmove.SetParent(this.transform);
            upmove.localScale = Vector3.one;
            upmove.position = tool.drager.triggerPos.position;
            var face =  upmove.GetComponent<SpriteRenderer>();
            face.color  = new Color(1,1,1,0);

            var seq = DOTween.Sequence();
            seq.Append(face.DOFade(1.0f, 0.2f));
            seq.AppendInterval(0.6f);
            seq.Append(face.DOFade(0.0f, 0.2f));
            seq.Play();

          AudioManager.Instance.PlaySoundEffect("Level_Spa/waterDrop");

            upmove.DOMove(tool.currentCollider.transform.position, 1.0f).OnComplete(()=> 
            {
              // On arrival the eye fades to 0.5, then to 0, over 1.0 s. The EyeRed child fades
              // over 0.6 s after a 0.2 s delay, finishing at 0.8 s, before the sequence ends.
              var face1 =  tool.currentCollider.GetComponent<SpriteRenderer>();

              var   seq1 = DOTween.Sequence();
              seq1.Append(face1.DOFade(0.5f, 0.2f));
              seq1.AppendInterval(0.6f);
              seq1.Append(face1.DOFade(0.0f, 0.2f));
              seq1.Play();

               tool.currentCollider.transform.Find("EyeRed").GetComponent<SpriteRenderer>().DOFade(0, 0.6f).SetDelay(0.2f);

              seq1.OnComplete(()=> 
              {

                 RepairGuitarPageManager.Instance.togetherParticle.transform.position  = tool.currentCollider.transform.position;
                 RepairGuitarPageManager.Instance.togetherParticle.Play();
                 AudioManager.Instance.PlaySoundEffect("UI/shiny");
                 tool.currentCollider.gameObject.SetActive(false);
                m_EyeCount++;

                // The second cleared eye arms OnTool2Back, which credits STEP_2.
                if(m_EyeCount ==2  )
                {
                    tool.drager.OnTweenOverAction -= OnTool2Back;
                     tool.drager.OnTweenOverAction += OnTool2Back;
                }

                tool.drager.BackPosition();
                tool.SetDragEnable(true);
                tool.enabled = true;
                BlockLayer.Remove();
              });

              
            });

            // Scheduled when the tool arrives, this destroys the drop 0.2 s after its 1.0 s flight
            // and fade end.
            GameObject.Destroy( upmove.gameObject, 1.2f);
        });
    }

    
    /// <summary>
    /// Credits STEP_2 the same way as Tool2Back and unsubscribes itself first.
    /// </summary>
    void OnTool2Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool2Back;
        if(!RepairGuitarPageManager.Instance.STEP_2)
            {
               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_2 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
                
    }
    /// <summary>
    /// 用工具4去完成贴标签
    /// </summary>
    /// <param name="tool"></param>
    public void OnTool4Hover(CollisionTriggerTool tool)
    {
        // Opens the paster bar and remembers the tool. On arrival it restores the tool at once and
        // reapplies the current m_DefaultPaster.
        BlockLayer.Show("BlockLayer2");

        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;

        m_CurrentTool = tool;
   
        var target = tool.drager.dragTarget;
       
        RepairGuitarPageManager.Instance.uiController.ShowPasterBar();

        target.DOMove(tool.currentCollider.transform.position, 0.3f).OnComplete(()=> 
        {
            BlockLayer.Remove();
            m_CurrentTool.drager.BackPosition();
            m_CurrentTool.drager.SetDefaultPosition();
            m_CurrentTool.SetDragEnable(true);
            m_CurrentTool.enabled = true;
            AddPaster(m_DefaultPaster);
        });
    }

    
    /// <summary>
    /// Restores the tool saved by OnTool4Hover, then runs the notebook sequence that credits
    /// STEP_4.
    /// </summary>
    public void OnTool4Complete()
    {
                m_CurrentTool.drager.BackPosition();
                m_CurrentTool.drager.SetDefaultPosition();
                m_CurrentTool.SetDragEnable(true);
                m_CurrentTool.enabled = true;
                 StartCoroutine(PlayshakekNotebookAnim());
    }
    /// <summary>
    /// Blocks input for 4 s of particles, credits STEP_4 on first completion, then puts the
    /// notebook collider at (1.79, -0.46).
    /// </summary>
    public IEnumerator PlayshakekNotebookAnim()
    {
        BlockLayer.Show("BlockLayer2");

        RepairGuitarPageManager.Instance.togetherParticle.Play();
         AudioManager.Instance.PlaySoundEffect("UI/shiny");
        yield return new WaitForSeconds(4.0f);
         if(!RepairGuitarPageManager.Instance.STEP_4)
            {
               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_4 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
                
         m_NotebookCollider.position = new Vector3(1.79f,-0.46f);

         BlockLayer.Remove();
    }
    #endregion
    #region 第2关
    /// <summary>
    /// 当用第2关过关工具时
    /// </summary>
    public void OnTool2Complete(ScribbleCleanTool tool)
    {
       // Disables the scribble tool. STEP_2 is credited when its drag finishes tweening back; the
       // flag lets only the first run credit.
       tool.enabled = false;
         UGUIDrag target = tool.drager;
        RepairGuitarPageManager.Instance.togetherParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        target.OnTweenOverAction += (obj)=> {
            if(!RepairGuitarPageManager.Instance.STEP_2)
            {
               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_2 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
                
        };
    }

    /// <summary>
    /// Arms OnTool5Back, which swaps to Tool6. It also marks the foam step done, fades out the
    /// dirt, fades in the freckles and plays the small particle at (0.71, 1.7).
    /// </summary>
    public void OnTool5Complete(FoamTool tool)
    {
        tool.drager.OnTweenOverAction -= OnTool5Back;
       tool.drager.OnTweenOverAction += OnTool5Back;
       m_Tool5Com = true;

        if(m_FaceDiry)
        {
            m_FaceDiry.Find("Dirty1").GetComponent<SpriteRenderer>().DOFade(0.0f,0.5f);
            m_FaceDiry.Find("Dirty2").GetComponent<SpriteRenderer>().DOFade(0.0f,0.5f);
            m_FaceDiry.Find("Dirty3").GetComponent<SpriteRenderer>().DOFade(0.0f,0.5f);
            m_FaceDiry.Find("Dirty4").GetComponent<SpriteRenderer>().DOFade(0.0f,0.5f);
        }
        if(m_Freckle)
        {
          m_Freckle.GetComponent<SpriteRenderer>().DOFade(1.0f,0.5f);
        }

        RepairGuitarPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.7f, 0);
        RepairGuitarPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny"); 

    }

    /// <summary>
    /// Tool6 is found as a sibling under the drag's parent. It is activated in place of this tool,
    /// and a hand tip points from it toward (0.68, 0.89).
    /// </summary>
    void OnTool5Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool5Back;
         var target = drager.transform.parent.Find("Tool6").gameObject;
                target.SetActive(true);
                drager.gameObject.SetActive(false);
                RepairGuitarPageManager.Instance.uiController.ShowHandTip(target.transform.position,new Vector3(0.68f, 0.89f, 0), 2);
    }


    /// <summary>
    /// 判定关卡是否完成
    /// </summary>
    public void CheckTool6Complete()
    {
       // STEP_2 needs the foam step (m_Tool5Com) first; foamTool is reset whether or not the step
       // is credited.
       if(m_Tool5Com &&  !RepairGuitarPageManager.Instance.STEP_2 )
            {

               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_2 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
            }

        foamTool.ResetStatus();
    }
    
    /// <summary>
    /// Arms OnTool6Back, so the completion check runs only after the rinse tool has tweened home.
    /// </summary>
    public void OnTool6Complete(FoamCleanTool tool)
    {
              RepairGuitarPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.7f, 0f);
              RepairGuitarPageManager.Instance.quanpingsmallParticle.Play();
              AudioManager.Instance.PlaySoundEffect("UI/shiny"); 
              tool.drager.OnTweenOverAction -= OnTool6Back;
             tool.drager.OnTweenOverAction += OnTool6Back;
    }

    void OnTool6Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool6Back;
       CheckTool6Complete();
    }
 #endregion

 #region 第一关
    /// <summary>
    /// The tool's particle plays while it is dragged and stops on release.
    /// </summary>
    public void OnTool1StartDrag(UGUIDrag drag)
    {
        drag.dragTarget.transform.GetComponentInChildren<ParticleSystem>().Play();
        ShowRope();
    }

    public void OnTool1EndDrag(UGUIDrag drag)
    {
        // OnTool1Back unsubscribes itself when the return tween ends.
        drag.OnTweenOverAction += OnTool1Back;
        drag.dragTarget.transform.GetComponentInChildren<ParticleSystem>().Stop();
    }
    
    public void OnTool1Drag(UGUIDrag drag, PointerEventData eventData)
    {
       
    }

    public void ShowRope()
    {
    }

    public void HideRope()
    {
    }

    public void OnTool1Back(UGUIDrag drager)
    {
         drager.OnTweenOverAction -= OnTool1Back;
        HideRope();
    }
    #endregion

    /// <summary>
    /// STEP_5 is shared with SchoolBagComplete and Tool5Complete; whichever runs first credits it.
    /// </summary>
    void OnTool5SuccessBack(UGUIDrag drager)
    {
       drager.OnTweenOverAction -= OnTool5SuccessBack; 
         if(!RepairGuitarPageManager.Instance.STEP_5)
            {

               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_5 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
    }

    /// <summary>
    /// Reveals the schoolbag on every call; STEP_5 is credited only if no other path has set it.
    /// </summary>
    public void SchoolBagComplete()
    {
        m_Schoolbag.gameObject.SetActive(true);
         if(!RepairGuitarPageManager.Instance.STEP_5)
                        {
                            RepairGuitarPageManager.Instance.STEP_5 = true;
                            RepairGuitarPageManager.Instance.quanpingParticle.Play();
                            AudioManager.Instance.PlaySoundEffect("UI/magic");
                            RepairGuitarPageManager.Instance.CheckLevelComplete(true);
                        }
    }

    #region 步骤3
     /// <summary>
     /// Locks the tool and input, then runs the bandage pass.
     /// </summary>
     public void OnTool2Hover(CollisionTriggerTool tool )
     {
        BlockLayer.Show("BlockLayer2");

        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
         StartCoroutine(PlayTool2HoverAnimation(tool));
     }

    /// <summary>
    /// Walks children P1–P5, each with a 0.3 s move inside a 0.4 s wait (2.0 s). It then moves to
    /// an offset of (0.48, 0.8) over 0.5 s before the sling popup opens.
    /// </summary>
    public IEnumerator PlayTool2HoverAnimation(CollisionTriggerTool tool)
    {
        AudioManager.Instance.PlaySoundEffect("Level_RepairGuitar/bandage_use"); 
        for(int i =1;i<=5;i++)
        {
            tool.drager.dragTarget.DOMove(tool.currentCollider.transform.Find("P"+i).position , 0.3f);
            yield return new WaitForSeconds(0.4f);
        }

        AudioManager.Instance.PlaySoundEffect("Level_RepairGuitar/bandage_use"); 
        tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position +new Vector3(0.48f, 0.8f), 0.5f);

        yield return new WaitForSeconds(0.5f);


        RepairGuitarPageManager.Instance.uiController.ShowSlingPopup(tool.transform);

        tool.SetDragEnable(true);
        tool.enabled = true;
        tool.drager.BackPosition();
        tool.drager.SetDefaultPosition();

        BlockLayer.Remove();
    }

    /// <summary>
    /// 吉他吊袋被修复时
    /// </summary>
    public void SlingRepaired()
    {
       m_Guitar.SetRepairSling( BasePageManager.loadedSprite["Level_RepairGuitar/Sling.png"] );
    }


    public void WireRepaired()
    {
       m_Guitar.SetRepairWire( BasePageManager.loadedSprite["Level_RepairGuitar/Wire.png"] );
    }

    /// <summary>
    /// Records the paster as the new default, so the next OnTool4Hover reapplies it, and adds it to
    /// both guitars.
    /// </summary>
    public void AddPaster(GameObject paster)
    {
       m_DefaultPaster = paster;
       m_Guitar.AddPaster(paster);
       m_ScreenShotGuitar.AddPaster(paster);
    }

    /// <summary>
    /// Shows the repaired sling, then credits STEP_2 on the first completion.
    /// </summary>
    public void Tool2Complete()
    {
               SlingRepaired();

        RepairGuitarPageManager.Instance.togetherParticle.Play();
         AudioManager.Instance.PlaySoundEffect("UI/shiny");
          if(!RepairGuitarPageManager.Instance.STEP_2)
                        {
                        RepairGuitarPageManager.Instance.quanpingParticle.Play();
                        RepairGuitarPageManager.Instance.STEP_2 = true;
                        RepairGuitarPageManager.Instance.CheckLevelComplete(true);
                        AudioManager.Instance.PlaySoundEffect("UI/magic");
                        }
                      Slot slot = null;
                     
    }

    /// <summary>
    /// Reached from the wire popup's callback: shows the wire, then credits STEP_5 on the first
    /// completion.
    /// </summary>
    public void Tool5Complete()
    {
        WireRepaired();

        RepairGuitarPageManager.Instance.togetherParticle.Play();
         AudioManager.Instance.PlaySoundEffect("UI/shiny");
         if(!RepairGuitarPageManager.Instance.STEP_5)
            {
               RepairGuitarPageManager.Instance.quanpingParticle.Play();
               RepairGuitarPageManager.Instance.STEP_5 = true;
               RepairGuitarPageManager.Instance.CheckLevelComplete(true);
               AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
    }

    #endregion
    /// <summary>
    /// 用绘制好的贴图刷新吉他样式
    /// </summary>
    /// <param name="tex"></param>
    public void RefreshGuitarStyle(GuitarPaintPopup ctr,Texture2D tex)
    {
        // Only when a renderer is assigned is its previous sprite and texture destroyed and a
        // sprite built from tex shown; the STEP_3 credit below runs in either case.
        if(m_CustomPaintSR)
        {
           if(m_CustomPaintSR.sprite)
           {
                DestroyImmediate( m_CustomPaintSR.sprite.texture);
                DestroyImmediate( m_CustomPaintSR.sprite);
           }

        // Both axes use one scale: 1136 / screen height, or 768 / screen width when height/width
        // is below 1136/768 ≈ 1.479. For 1080×1920, 1.778 keeps 1136/1920 ≈ 0.592; for 1536×2048,
        // 1.333 gives 768/1536 = 0.5.
        float scaleX = 1136.0f / UnityEngine.Screen.height;
        float scaleY = 1136.0f / UnityEngine.Screen.height;
        float PadScaleMag = 1136.0f / 768.0f;
        float mag = (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
        if(mag < PadScaleMag)
        {
            scaleX = 768.0f / UnityEngine.Screen.width;
            scaleY = 768.0f / UnityEngine.Screen.width;
        }

         // The sprite covers the whole texture with a centred pivot.
         m_CustomPaintSR.sprite = Sprite.Create(tex,new Rect(0,0,tex.width, tex.height),Vector2.one*0.5f);
        m_CustomPaintSR.transform.localScale = new Vector3(scaleX,scaleY,1);
        }

        // The first call credits STEP_3 with the magic sound; later calls only play the shiny
        // sound.
        if(!RepairGuitarPageManager.Instance.STEP_3)
                        {
                            RepairGuitarPageManager.Instance.quanpingParticle.Play();
                            RepairGuitarPageManager.Instance.STEP_3 = true;
                            RepairGuitarPageManager.Instance.CheckLevelComplete(true);
                            AudioManager.Instance.PlaySoundEffect("UI/magic");
                        }

        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        
        // A fixed point, not the tool's position.
        RepairGuitarPageManager.Instance.togetherParticle.transform.position = new Vector3(0.71f, 1.51f, 0f);
         RepairGuitarPageManager.Instance.togetherParticle.Play();
    }
}

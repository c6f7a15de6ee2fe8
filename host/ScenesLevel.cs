// The parts every level scene shares: camera, Canvas, event system, the dialog panel (DialogManager) and the talk bubbles
// (TalkUIController). Each level's own page manager, views and tools are built in host/ScenesLevel<Level>.cs.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>What every level scene holds: camera, Canvas, event system, the dialog panel and the talk bubbles. Returns the Canvas.</summary>
    static Transform LevelCommon()
    {
        Transform canvas = Common();

        // DialogManager: bubbles, names, contents and head icons of both sides are siblings (a LEFT line mirrors the right bubble)
        DialogManager dialog = Obj("Dialog", canvas, true).AddComponent<DialogManager>();
        dialog.transform.localPosition = new Vector3(0, -230, 0);
        dialog.m_ContentLeftBg = Ui<Image>("ContentLeftBg", dialog.transform, -40, 0).rectTransform;
        dialog.m_ContentRightBg = Ui<Image>("ContentRightBg", dialog.transform, 40, 0).rectTransform;
        dialog.m_LeftHeadIcon = Ui<Image>("LeftHeadIcon", dialog.transform, -430, 20).rectTransform;
        dialog.m_RightHeadIcon = Ui<Image>("RightHeadIcon", dialog.transform, 430, 20).rectTransform;
        dialog.m_LeftNameTxt = Ui<Text>("LeftNameTxt", dialog.transform, -307, 165).rectTransform;
        dialog.m_RightNameTxt = Ui<Text>("RightNameTxt", dialog.transform, 307, 168).rectTransform;
        dialog.m_LeftContentTxt = Ui<Text>("LeftContentTxt", dialog.transform, -40, 0).rectTransform;
        dialog.m_RightContentTxt = Ui<Text>("RightContentTxt", dialog.transform, 40, 0).rectTransform;
        Button next = Ui<Button>("BtnNext", dialog.transform, 480, -80);
        next.gameObject.AddComponent<Image>();
        next.onClick.AddPersistentCall(dialog, "OnClickNext");
        dialog.m_BtnNext = (RectTransform)next.transform;

        // the talk bubbles of the story controllers, shown by them
        TalkUIController talk = Obj("TalkUI", canvas, true).AddComponent<TalkUIController>();
        talk.leftTalk = Ui<Image>("LeftTalk", talk.transform, -250, 150);
        talk.rightTalk = Ui<Image>("RightTalk", talk.transform, 250, 150);
        Button talkNext = Ui<Button>("BtnNext", talk.transform, 480, -300);
        talkNext.gameObject.AddComponent<Image>();
        talkNext.onClick.AddPersistentCall(talk, "OnClickNext");
        talk.btnNext = talkNext.transform;
        talk.gameObject.SetActive(false);
        return canvas;
    }

    /// <summary>A level's page manager, with the four particles every level's steps and end play.</summary>
    static T LevelPage<T>() where T : GamePageManager
    {
        T page = Obj(typeof(T).Name).AddComponent<T>();
        page.levelfinishParticle = Obj("LevelFinishParticle", page.transform).AddComponent<ParticleSystem>();
        page.togetherParticle = Obj("TogetherParticle", page.transform).AddComponent<ParticleSystem>();
        page.quanpingParticle = Obj("QuanpingParticle", page.transform).AddComponent<ParticleSystem>();
        page.quanpingsmallParticle = Obj("QuanpingSmallParticle", page.transform).AddComponent<ParticleSystem>();
        return page;
    }
}

using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level's page manager for the parts every level shares, written the way RepairGuitarPageManager and SpaPageManager write
/// theirs (the levels' own managers come with their levels): dialog file, scene lock, storyboard, then the story's first lines.
/// </summary>
public class LevelPartsPage : GamePageManager
{
    string level { get { return SceneManager.GetActiveScene().name; } }

    protected override void Init()
    {
        DialogManager.GetInstance().InitDialog("dialog/Dialog_" + level + ".xml");
    }

    protected override void OnLoadingRemoved()
    {
        if (level == "Level_RepairGuitar") ShowStoryBoard();  // the first level has no lock
        else ShowSceneLock(level, ShowStoryBoard);
    }

    void ShowStoryBoard()
    {
        StoryBoardPopup.ShowStoyBoardWithText(level + "/storyboard.png", "Just in time!", "StoryBoard/lv1story", 6f)
            .onCloseEvent.AddListener(() => StartCoroutine(ShowBeginAnim()));
    }

    IEnumerator ShowBeginAnim()
    {
        Debug.Log("[page] story begins");
        DialogManager.GetInstance().SetActive(true);
        DialogManager.GetInstance().ShowDialog(0);
        yield return new WaitForSeconds(5.5f);
        DialogManager.GetInstance().ChangeText(1);
    }
}

public class LevelPartsTests : System.IDisposable
{
    public void Dispose() { Scenes.levelPageManager = null; }

    /// <summary>Launch, Home page, then the level as the map opens it.</summary>
    static Run ToLevel(string level)
    {
        Scenes.levelPageManager = typeof(LevelPartsPage);
        Run run = new Run();
        run.ToHome();
        Loading.Create(level, 1);
        return run;
    }

    static T Get<T>(string path) { return GameHost.Find(path).GetComponent<T>(); }

    [Fact]
    public void StoryboardShowsPictureCaptionVoiceAndATapClosesItAndCallsBack()
    {
        using (Run run = ToLevel("Level_RepairGuitar"))
        {
            run.Do("wait 4", "look /Canvas/StoryBoardPopup(Clone)/Container/Text");
            run.Saw("text \"Just in time! But Vanessa doesn't have any instruments, could you help her?\"");
            run.Saw("[sound] StoryBoard/lv1story");
            Assert.Equal("Level_RepairGuitar/storyboard.png", Get<Image>("/Canvas/StoryBoardPopup(Clone)/Container/StoryBoard").sprite.texture.name);
            run.NotSaw("[anim] BeginAnim: newAnimation");
            run.Do("click /Canvas/StoryBoardPopup(Clone)/Container/StoryBoard", "wait 2");  // well before its 6 s
            Assert.Null(GameObject.Find("/Canvas/StoryBoardPopup(Clone)"));
            run.Saw("[anim] BeginAnim: newAnimation");
        }
    }

    [Fact]
    public void TalkBubblesShowOneSideWithItsVoiceAndNextCallsBackOnce()
    {
        using (Run run = ToLevel("Level_RepairGuitar"))
        {
            run.Do("wait 3");
            TalkUIController talk = GameHost.Find("/Canvas").transform.Find("TalkUI").GetComponent<TalkUIController>();
            talk.gameObject.SetActive(true);  // as MakeupStoryViewController does
            talk.ShowLeft("dialog/dialogue1-1.png", "Level_Makeup/lv1_1", false);
            run.Do("wait 1");
            run.Saw("[sound] Level_Makeup/lv1_1");
            Assert.Equal("dialog/dialogue1-1.png", Get<Image>("/Canvas/TalkUI/LeftTalk").sprite.name);
            talk.ShowRight("dialog/dialogue5_1_2.png");
            int next = 0;
            talk.ShowNextBtn();
            talk.onNext = () => next++;
            run.Do("wait 1", "click /Canvas/TalkUI/BtnNext");
            Assert.Null(GameObject.Find("/Canvas/TalkUI/LeftTalk"));
            Assert.Null(GameObject.Find("/Canvas/TalkUI/BtnNext"));
            Assert.Equal(1, next);
        }
    }

    [Fact]
    public void ASavedPngIsReadBackByItsNameAndAMissingOneIsNull()
    {
        using (Run run = new Run(false))
        {
            Assert.Null(FileUtil.LoadFile("Guitar_For_Show"));
            Texture2D tex = new Texture2D(3, 2);
            tex.SetPixels(Enumerable.Repeat(new Color(1, 0, 0, 1), 6).ToArray());
            tex.Apply();
            SaveToPng.SaveTextureToPNG(tex, "Guitar_For_Show");
            Texture2D back = new Texture2D(1, 1);
            back.LoadImage(FileUtil.LoadFile("Guitar_For_Show"));
            Assert.Equal(3, back.width);
            Assert.Equal(new Color(1, 0, 0, 1), back.GetPixel(2, 1));
        }
    }
}

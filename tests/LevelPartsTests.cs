/*
 * Checks level pieces that several levels share — the storyboard, talk bubbles and dialog loading
 * — inside the first level. ToLevel goes Home and then loads the named level with Loading.Create,
 * as the map does. Get fetches a component by hierarchy path.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelPartsTests
{
    /// <summary>Launch, Home page, then the level as the map opens it.</summary>
    static Run ToLevel(string level)
    {
        Run run = new Run();
        run.ToHome();
        Loading.Create(level, 1);
        return run;
    }

    /// <summary>
    /// Throws if the path is not found, which fails the test.
    /// </summary>
    static T Get<T>(string path) { return GameHost.Find(path).GetComponent<T>(); }

    [Fact]
    public void StoryboardShowsPictureCaptionVoiceAndATapClosesItAndCallsBack()
    {
        using (Run run = ToLevel("Level_RepairGuitar"))
        {
            // The look command logs the caption's text, which the next Saw line checks.
            run.Do("wait 4", "look /Canvas/StoryBoardPopup(Clone)/Container/Text");
            run.Saw("text \"Just in time! But Vanessa doesn't have any instruments, could you help her?\"");
            run.Saw("[sound] StoryBoard/lv1story");
            Assert.Equal("Level_RepairGuitar/storyboard.png", Get<Image>("/Canvas/StoryBoardPopup(Clone)/Container/StoryBoard").sprite.texture.name);
            // The level's begin animation waits for the storyboard to close.
            run.NotSaw("[anim] BeginAnim: newAnimation");
            // Tapping the picture closes the storyboard early and starts the begin animation.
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
            // TalkUI is inactive at first, so it is found through its parent's transform rather
            // than GameObject.Find.
            TalkUIController talk = GameHost.Find("/Canvas").transform.Find("TalkUI").GetComponent<TalkUIController>();
            talk.gameObject.SetActive(true);  // as MakeupStoryViewController does
            talk.ShowLeft("dialog/dialogue1-1.png", "Level_Makeup/lv1_1", false);
            run.Do("wait 1");
            run.Saw("[sound] Level_Makeup/lv1_1");
            // The left bubble shows the given picture and plays the given sound.
            Assert.Equal("dialog/dialogue1-1.png", Get<Image>("/Canvas/TalkUI/LeftTalk").sprite.name);
            talk.ShowRight("dialog/dialogue5_1_2.png");
            int next = 0;
            talk.ShowNextBtn();
            // Set after ShowNextBtn but before the click; the count checks that the callback runs
            // exactly once.
            talk.onNext = () => next++;
            run.Do("wait 1", "click /Canvas/TalkUI/BtnNext");
            // Next hides both the bubble and its button.
            Assert.Null(GameObject.Find("/Canvas/TalkUI/LeftTalk"));
            Assert.Null(GameObject.Find("/Canvas/TalkUI/BtnNext"));
            Assert.Equal(1, next);
        }
    }

    [Fact]
    public void DialogFileWithACommentLoadsEvenWhenALineIsAskedBeforeItIsRead()
    {
        using (Run run = ToLevel("Level_RepairGuitar"))
        {
            run.Do("wait 3");   // the guitar's 13 lines loaded
            DialogManager dialog = DialogManager.GetInstance();
            dialog.InitDialog("dialog/Dialog_Level_Party.xml");
            dialog.ChangeText(0);   // in the same frame, before the file is read
            run.Do("wait 0.5");
            dialog.ShowDialog(13);   // the party's first line, after the guitar's
            run.Do("wait 0.5");
            // The text matches the party file's first line, so the early ChangeText did not stop
            // the file from loading.
            Assert.Equal("The stage looks amazing! Thank you for decorating it!", Get<Text>("/Canvas/Dialog/LeftContentTxt").text);
        }
    }
}

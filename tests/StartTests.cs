/*
 * Checks that launching loads the Home page through the loading screen, removes that screen, and
 * leaves the Play button at full scale with touch scaling on.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LaunchLoadsTheHomePageAndShowsPlay()
    {
        using (Run run = new Run())
        {
            run.ToHome();
            run.Saw("[loading] show HomePage");
            run.Saw("[scene] HomePage loaded");
            run.Saw("[loading] removed");
            run.Saw("[anim] Logo: appear");
            Assert.Null(Loading.current);
            Assert.Equal(Vector3.one, GameHost.Find("/Canvas/BtnPlay").transform.localScale);
            Assert.True(GameHost.Find("/Canvas/BtnPlay").GetComponent<UITouchScale>().enabled);
        }
    }
}

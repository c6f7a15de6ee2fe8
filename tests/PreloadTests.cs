/*
 * Drives BasePageManager's preload both directly and through a popup, filling preLoadTextures with
 * Asset entries from Resources and StreamingAssets. A test judges the outcome either by the page's
 * music sound or by which loaded assets remain after Close.
 */
using UnityEngine;
using Xunit;

/// <summary>The preload that pages and popups run before they show: assets from Resources (the project's own) and from StreamingAssets.</summary>
public class PreloadTests
{
    /// <summary>
    /// Builds one preload entry; folder selects where path is looked up.
    /// </summary>
    static BasePageManager.Asset Asset(BasePageManager.AssetPath folder, BasePageManager.AssetType type, string path)
    {
        return new BasePageManager.Asset { folder = folder, type = type, path = path };
    }

    [Fact]
    public void PagePreloadCompletesWhenAResourcesAssetOrAnAlreadyLoadedOneComesLast()
    {
        using (Run run = new Run(false))
        {
            // Put into the shared static cache first, so the last entry is one that is already
            // loaded.
            BasePageManager.loadedTexture2D["comm/openBook.png"] = new Texture2D(1, 1);   // loaded before, by the page's part that went first
            BasePageManager page = new GameObject("Page").AddComponent<BasePageManager>();
            page.bgMusic = Resources.Load<AudioClip>("Music/bg");
            page.preLoadTextures = new[] {
                Asset(BasePageManager.AssetPath.Resources, BasePageManager.AssetType.Texture2D, "Textures/bg"),
                Asset(BasePageManager.AssetPath.StreamingAssets, BasePageManager.AssetType.Texture2D, "comm/openBook.png") };
            page.StartPreLoad();
            run.Do("wait 0.5");
            // The page's music is checked as the sign that the preload finished with both kinds of
            // last entry.
            run.Saw("[sound] Music/bg");
            // Releases what the page loaded, so later tests do not find these assets in the shared
            // cache.
            page.DestroyLoaded();
        }
    }

    [Fact]
    public void PopupClosedFreesTheTexturesItReadAndKeepsTheProjectsOwn()
    {
        using (Run run = new Run(false))
        {
            Run.Bench();
            // Set on the prefab loaded from Resources, so the popup that Show makes from it has
            // this list.
            Resources.Load<GameObject>("NotebookPopup").GetComponent<NotebookPopup>().preLoadTextures = new[] {
                Asset(BasePageManager.AssetPath.Resources, BasePageManager.AssetType.Texture2D, "Level_Spa/notebook"),
                Asset(BasePageManager.AssetPath.Resources, BasePageManager.AssetType.Sprite, "Level_Spa/notebook_page"),
                Asset(BasePageManager.AssetPath.StreamingAssets, BasePageManager.AssetType.Sprite, "Level_Spa/notebook.png") };
            NotebookPopup popup = BasePopUp.Show<NotebookPopup>("NotebookPopup");
            run.Do("wait 2");
            Sprite read = popup.loadedSprite["Level_Spa/notebook.png"];
            popup.Close();
            run.Do("wait 3");
            Assert.Null(GameObject.Find("/Canvas/NotebookPopup(Clone)"));
            // Closing must not try to destroy the project's Resources assets, which still load
            // afterwards. The sprite read from StreamingAssets is destroyed and tests as false.
            run.NotSaw("Destroying assets is not permitted");
            Assert.True(Resources.Load<Texture2D>("Level_Spa/notebook") && Resources.Load<Sprite>("Level_Spa/notebook_page"));
            Assert.False(read);
        }
    }
}

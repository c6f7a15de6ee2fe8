/*
 * Runs the map page. Awake publishes this object as the static Instance. Init forwards to the view
 * and UI controllers. OnLoadingRemoved enters the map module, starts both show coroutines and may
 * open the auto rate popup.
 */
using UnityEngine;
using DG.Tweening;

public class MapPageManager : GamePageManager {
    public static MapPageManager Instance;

    [Space]
    public MapPageViewController viewController;
    public MapUIController uiController;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        viewController.Init();
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_map", false);

        viewController.StartCoroutine(viewController.ShowAnim());
        uiController.StartCoroutine(uiController.ShowUI());

        int lvCompleteCount = UnlockManager.instance.GetLvCompleteCount();
        // The popup opens only when the completed-level count is a positive multiple of three and
        // rating has not been used. For example, 6 qualifies and 4 does not.
        if (lvCompleteCount > 0 && lvCompleteCount % 3 == 0)
        {
			if (UnlockManager.instance.GetRateused())
				return;
            BasePopUp.Show<RateUsPopUpAuto>("RateUsPopUpAuto", null, null);
        }
    }
}

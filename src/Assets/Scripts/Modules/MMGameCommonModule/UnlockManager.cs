/*
 * Keeps game progress and unlock state in PlayerPrefs behind a lazily created single instance. The
 * product id strings serve as the keys of the purchase flags, so the ids LaunchPageManager assigns
 * decide which flags are read and written. A full_version flag unlocks everything, while
 * all_content and all_level each open their own kind of item. Video-locked items stay open for 24
 * hours after a timestamp is saved under their id. Map progress only ever rises, except through
 * ResetMapLevel.
 */
using UnityEngine;
using System;

public class UnlockManager
{
    static UnlockManager m_instance;
    /// <summary>
    /// Created on first access and kept from then on; all state lives in PlayerPrefs and the static
    /// fields, so the instance carries none of its own.
    /// </summary>
    public static UnlockManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UnlockManager();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Level being played, loaded from "CurrentLv" by Init and written back only by SaveCurrentlv
    /// and ResetMapLevel.
    /// </summary>
    public static int currentLv = 1;

    public static string full_version = "full_version";
    public static string all_content = "all_content";
    public static string all_level = "all_level";
    public static string no_ads = "no_ads";

    public static int LEVEL_ROOMCLEAN = 0;
    public static int LEVEL_FACIALCARE = 1;
    public static int LEVEL_MAKEUP = 2;
    public static int LEVEL_PATRY = 3;
    public static int LEVEL_SPA = 4;

    public static string[] LEVEL_NAME_LIST = new string[] {
        "Level_RepairGuitar",
        "Level_Makeup",
        "Level_FacialCare",
        "Level_Party",
        "Level_Spa"
    };

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        currentLv = PlayerPrefs.GetInt("CurrentLv", 1);
    }
    public void SaveCurrentlv()
    {
        PlayerPrefs.SetInt("CurrentLv", currentLv);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 获取已经解锁关卡数
    /// </summary>
    public int GetUnlockMapLevel()
    {		
		return PlayerPrefs.GetInt("UnlockMapLevel",1);
    }

    /// <summary>
    /// 设置已经解锁关卡数
    /// </summary>
    /// <param name="value"></param>
    public void SetMapLevel(int value)
    {	
		// Only raises the stored value: with 3 saved, SetMapLevel(2) changes nothing and
		// SetMapLevel(4) stores 4.
		if (GetUnlockMapLevel() < value)
        {
			PlayerPrefs.SetInt("UnlockMapLevel", value);
            PlayerPrefs.Save();            
		}
	}

    /// <summary>
    /// 重置为默认
    /// </summary>
    public void ResetMapLevel()
    {
        // Resets level progress only; purchase flags, unlock timestamps, the rating flag and the
        // completion count stay as they are.
        PlayerPrefs.SetInt("UnlockMapLevel", 1);
        currentLv = 1;
        PlayerPrefs.SetInt("CurrentLv", currentLv);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 获取是信日否解锁FullVersion
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockFullVersion()
    {
		if (PlayerPrefs.GetInt(full_version,0) == 1) {
			return true;
		}
		// Without the full_version flag, owning both all_content and all_level and having ads
		// removed counts as the full version too.
		if(PlayerPrefs.GetInt(all_content, 0) == 1 && PlayerPrefs.GetInt(all_level,0) == 1 && PluginManager.Instance.IsAdRemovedByIAP) {
			return true;
		}

		return false;
    }

    /// <summary>
    /// 保存是否解锁FullVersion
    /// </summary>
    public void SaveUnlockFullVersion()
    {
		PlayerPrefs.SetInt(full_version, 1);
		PlayerPrefs.Save ();
    }

    /// <summary>
    /// 获取是否解锁AllContent
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockAllContent()
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }

        if (PlayerPrefs.GetInt(all_content, 0) == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 保存是否解锁AllContent
    /// </summary>
    public void SaveUnlockAllContent()
    {
		PlayerPrefs.SetInt(all_content, 1);
        PlayerPrefs.Save();        
    }

    /// <summary>
    /// 获取是否解锁AllLevel
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockAllLevel()
    {
		if (PlayerPrefs.GetInt(full_version, 0) == 1)	{
			return true;
		}
		if (PlayerPrefs.GetInt(all_level,0) == 1) {
			return true;
		}

		return false;
    }

    /// <summary>
    /// 保存是否解锁AllLevel
    /// </summary>
	public void SaveUnlockAllLevel()
    {
		PlayerPrefs.SetInt(all_level, 1);
		PlayerPrefs.Save ();        
    }

    /// <summary>
    /// 获取地图里场景解锁状态
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool GetMapSceneUnlockStatus(string id)
    {
        if (GetUnlockFullVersion())
        {
            return true;
        }
		if (GetUnlockAllLevel())
		{
			return true;
		}        
		// SaveMapSceneUnlocked stores 1, so any positive value means unlocked; a missing key reads
		// as 0.
		return PlayerPrefs.GetInt(id,0) > 0;
    }

    /// <summary>
    /// 保存为已经地中场景解锁
    /// </summary>
    /// <param name="id"></param>
    public void SaveMapSceneUnlocked(string id)
    {
		PlayerPrefs.SetInt(id, 1);
        PlayerPrefs.Save();        
    }

    /// <summary>
    /// 获取IconButton解锁状态
    /// </summary>
    /// <param name="icon"></param>
    /// <returns></returns>
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {       
		if (PlayerPrefs.GetInt(full_version, 0) == 1) {
			return true;
		}
		// The all_content and all_level flags unlock only icons whose shop type matches them.
		if (icon.iapShopType == IapPopUp.IapShopType.Full_Decora && PlayerPrefs.GetInt(all_content, 0) == 1) {
			return true;
		}
		if (icon.iapShopType == IapPopUp.IapShopType.Full_Level && PlayerPrefs.GetInt(all_level,0) == 1) {
			return true;
		}

		if (icon.lockType == ToolIconButton.LockType.Video) {
			if (!string.IsNullOrEmpty (icon.id) && PlayerPrefs.HasKey (icon.id)) {
				long lastTicks = long.Parse(PlayerPrefs.GetString(icon.id));
				// Ticks are 100-nanosecond units, so multiplying by 0.0000001 gives seconds and
				// dividing by 3600 gives hours; for example, a difference of 36,000,000,000 ticks
				// is 1 hour, still inside the 24-hour window.
				float hours = (float)((DateTime.Now.Ticks - lastTicks) * 0.0000001 / 3600);
				if (hours < 24) {
					return true;		
				}
			}
		}
		return false;
    }

    /// <summary>
    /// 保存IconButton解锁状态
    /// </summary>
    /// <param name="icon"></param>
    public void SaveSideIconUnlock(ToolIconButton icon)
    {        
        if (!string.IsNullOrEmpty(icon.id))
        {
			// The stored value is the local time in ticks as a string, the format the status
			// checks parse back.
			PlayerPrefs.SetString(icon.id, DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();			
        }
    }

    /// <summary>
    /// 保存id对应的状态
    /// </summary>
    /// <param name="id"></param>
	public void SaveById(string id) {
		// Uses the same tick-string format, so an id saved here also passes the 24-hour checks
		// when it is an icon's or tool's id.
		if (!string.IsNullOrEmpty(id))
		{
			PlayerPrefs.SetString(id, DateTime.Now.Ticks.ToString());
			PlayerPrefs.Save();			
		}
	}

    /// <summary>
    /// 获取小工具的解锁状态
    /// </summary>
    /// <param name="icon"></param>
    /// <returns></returns>
    public bool GetToolUnlockStatus(BaseTool icon)
    {
		if (PlayerPrefs.GetInt(full_version, 0) == 1) {
			return true;
		}		
		// Tools open with all_level but not with all_content.
		if (PlayerPrefs.GetInt(all_level, 0) == 1) {
			return true;
		}

		if (icon.lockType == BaseTool.LockType.Video) {
			if (!string.IsNullOrEmpty(icon.id) && PlayerPrefs.HasKey(icon.id))
			{
				// Same 24-hour window as side icons, timed from SaveToolUnlock's timestamp.
				long lastTicks = long.Parse(PlayerPrefs.GetString(icon.id));
				float hours = (float)((DateTime.Now.Ticks -lastTicks) * 0.0000001 / 3600);
				if (hours < 24)
				{				
					return true;
				}
			}
		}

		return false;
    }

    /// <summary>
    /// 保存小工具的解锁状态
    /// </summary>
    /// <param name="icon"></param>
    public void SaveToolUnlock(BaseTool icon)
    {
		if (!string.IsNullOrEmpty(icon.id))
        {
			PlayerPrefs.SetString(icon.id, DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }
	public void SaveRateused(){
		PlayerPrefs.SetInt("rate_us", 1);
		PlayerPrefs.Save ();
	}

	public bool GetRateused(){
		return PlayerPrefs.GetInt("rate_us", 0) == 1;
	}

	public void SaveLvCompleteCount(){
		// Reads the current count and stores it plus one, so counting starts from 0 on a fresh
		// install.
		PlayerPrefs.SetInt ("lv_complete_count", GetLvCompleteCount () + 1);
		PlayerPrefs.Save ();
	}
	public void ResetLvCompleteCount(){
		PlayerPrefs.SetInt ("lv_complete_count", 0);
		PlayerPrefs.Save ();
	}
	public int GetLvCompleteCount(){
		return PlayerPrefs.GetInt ("lv_complete_count", 0);
	}
}

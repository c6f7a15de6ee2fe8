// Stand-in for the publisher SDK's ModuleManager: records which game module (page) the player entered.
using System;

public class ModuleManager
{
    static ModuleManager m_Instance;

    public static ModuleManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ModuleManager();
            }
            return m_Instance;
        }
    }

    // showAds: whether the SDK may show its ads in this module
    public void EnterModule(string moduleName, bool showAds = false)
    {
        Console.WriteLine("[sdk] EnterModule " + moduleName + (showAds ? " (ads on)" : " (ads off)"));
    }
}

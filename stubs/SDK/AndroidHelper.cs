// Stand-in for the publisher SDK's AndroidHelper: hands out the native IAP manager object.
using UnityEngine;

public static class AndroidHelper
{
    public static AndroidJavaObject getIapManagerAndroidObject()
    {
        return new AndroidJavaObject("com.sdk.iap.IapManager");
    }
}

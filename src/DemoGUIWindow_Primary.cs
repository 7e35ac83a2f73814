using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game test panel: each owner registers a GUI function, and OnGUI calls them all.
/// </summary>
public class DemoGUIWindow_Primary : MonoBehaviour
{
    private static DemoGUIWindow_Primary _instance;
    public static DemoGUIWindow_Primary instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("DemoGUIWindow_Primary").AddComponent<DemoGUIWindow_Primary>();
            return _instance;
        }
    }

    private Dictionary<UnityEngine.Object, Action> mGUIFuncs = new Dictionary<UnityEngine.Object, Action>();

    public void AddOrRemoveGUIFunc(UnityEngine.Object owner, Action func, bool add)
    {
        if (add)
            mGUIFuncs[owner] = func;
        else
            mGUIFuncs.Remove(owner);
    }

    void OnGUI()
    {
        foreach (Action func in new List<Action>(mGUIFuncs.Values))
            func();
    }
}

/*
 * Startup component that reads the bundled version from a JSON text resource and compares it with
 * the one recorded in persistent storage. It stores the result in _packageType and deletes stale
 * cached bundles. It then finds a type named Main and attaches it to this GameObject as a
 * component. Under IL2CPP that type is searched for among the already loaded assemblies. Otherwise
 * its assembly is loaded from raw bytes held in a script.ab asset bundle. Instance is only set
 * when Awake runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MiniJSON;

public class Driver : MonoBehaviour
{
    private static Driver _instance;
    public static Driver Instance
    {
        get { return _instance; }
    }

	//Il2cpp 模式
	public bool _isIl2cpp;
	
    public string _str = string.Empty;

    /// <summary>
    /// Set in Awake: -1 when no installed version file exists, 0 when it matches the bundled
    /// version, 1 when it differs.
    /// </summary>
    [HideInInspector]
    public int _packageType;
	
	private void Awake() {
		Debug.Log("isIl2cpp: " + _isIl2cpp);
		_instance = this;
		
		string platform = "android";
		string persistentPathName = string.Format("{0}/{1}/", Application.persistentDataPath, platform);
		string streamingPathName = string.Format("{0}/{1}/", Application.streamingAssetsPath, platform);

        TextAsset ta = Resources.Load<TextAsset>("version");
        string content = ta.text;
        Dictionary<string, object> dicSource = Json.Deserialize(content) as Dictionary<string, object>;
        string source = dicSource["version"].ToString();
        string path = persistentPathName + "/instalVersion.txt";

        //获取持久化数据中的版本号
        if (File.Exists(path))
        {
            string instalStr = File.ReadAllText(path);
            Dictionary<string, object> dicInstal = Json.Deserialize(instalStr) as Dictionary<string, object>;
            string persistInstal = dicInstal["version"].ToString();

            // On a version change the cached driver.ab is removed, and script.ab too unless
            // running under IL2CPP, where that bundle is never loaded.
            if (persistInstal != source)
            {
                _packageType = 1;

                string dfilePath = persistentPathName + "driver.ab";
                if (File.Exists(dfilePath))
                {
                    File.Delete(dfilePath);
                }
                if (!_isIl2cpp)
                {
                    string sfilePath = persistentPathName + "script.ab";
                    if (File.Exists(sfilePath))
                    {
                        File.Delete(sfilePath);
                    }
                }
            }
            else
            {
                _packageType = 0;
            }
        }
        else
        {
            _packageType = -1;
        }
		
		Type kTypeS = null;
		if(_isIl2cpp) {        	
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Stops at the first assembly that defines a type named Main, so the load order
            // decides which one wins.
            for (int i = 0; i < assemblies.Length; i++) {
                kTypeS = assemblies[i].GetType("Main");
                if (kTypeS != null)break;
        	}        		
		}
		else {
			string scriptPath = persistentPathName + "script.ab";
			// The persistent copy takes priority, and the streaming-assets bundle shipped with the
			// build is the fallback.
			if (!File.Exists(scriptPath))
				scriptPath = streamingPathName + "script.ab";
			Debug.Log(scriptPath);
            AssetBundle ab = AssetBundle.LoadFromFile(scriptPath);
			TextAsset scriptAsset = ab.LoadAsset<TextAsset>("script");
			byte[] data = scriptAsset.bytes;
			// The bytes are read out of the TextAsset before the bundle and its loaded assets are
			// unloaded.
			ab.Unload(true);
            Assembly kAssembly = Assembly.Load(data);
            // Passing true makes a missing Main type throw here.
            kTypeS = kAssembly.GetType("Main", true);
		}
        gameObject.AddComponent(kTypeS);		
	}
}

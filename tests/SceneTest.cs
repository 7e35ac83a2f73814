using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        PlayerLoop.Reset();
    }

    // Reads or sets a serialized or private field, as the inspector and scene loading do.
    protected static FieldInfo Field(object target, string name)
    {
        FieldInfo f = null;
        for (Type t = target.GetType(); f == null; t = t.BaseType)
            f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return f;
    }

    // A main camera under "Player", as Main places it.
    protected static Camera MainCamera()
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.SetParent(new GameObject("Player").transform);
        return go.AddComponent<Camera>();
    }

    // Those of the keywords that the material has enabled.
    protected static string[] Enabled(Material m, params string[] keywords)
    {
        return Array.FindAll(keywords, m.IsKeywordEnabled);
    }

    protected static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
    }
}

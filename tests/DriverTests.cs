/*
 * Boots the Driver against persistent and streaming folders under a throwaway temp root. It checks
 * how the version file found there sets the package type, which cached bundles are deleted and
 * where the Main script comes from.
 */
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class DriverTests : SceneTest, IDisposable
{
    /// <summary>
    /// Each test instance gets its own root, so tests do not share files; Dispose removes the root.
    /// </summary>
    readonly string mRoot = Path.Combine(Path.GetTempPath(), "driver-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(mRoot))
            Directory.Delete(mRoot, true);
    }

    /// <summary>
    /// The Driver's files are looked for in an android subfolder. Persistent("") gives that folder
    /// itself, which Install creates.
    /// </summary>
    string Persistent(string file) { return Path.Combine(mRoot, "persistent", "android", file); }

    // Loads the Driver as a scene does: serialized fields first, then activation.
    Driver Boot(bool il2cpp)
    {
        Application.persistentDataPath = Path.Combine(mRoot, "persistent");
        Application.streamingAssetsPath = Path.Combine(mRoot, "streaming");
        GameObject go = new GameObject("Driver");
        go.SetActive(false);
        Driver driver = go.AddComponent<Driver>();
        driver._isIl2cpp = il2cpp;
        go.SetActive(true);
        return driver;
    }

    void Install(string version)
    {
        Directory.CreateDirectory(Persistent(""));
        // In the second test, 1.0.0 is treated as the current version and 0.9.0 as another
        // version.
        File.WriteAllText(Persistent("instalVersion.txt"), "{\"version\": \"" + version + "\"}");
        // Empty bundles are enough, because the test only checks whether the files survive the
        // boot.
        File.WriteAllText(Persistent("driver.ab"), "");
        File.WriteAllText(Persistent("script.ab"), "");
    }

    [Fact]
    public void FreshInstallBootsMainWhichBuildsTheScene()
    {
        Driver driver = Boot(true);
        // -1 is what the Driver reports when there is no version file.
        Assert.Equal(-1, driver._packageType);
        Assert.NotNull(driver.GetComponent<Main>());

        PlayerLoop.Frame(0.02f);
        Camera cam = Camera.main;
        Assert.Equal("Main Camera", cam.gameObject.name);
        Assert.True(WaterCore.mMainCam == cam);
        Assert.NotNull(cam.GetComponent<PostProcessingBehaviour>());
    }

    [Fact]
    public void InstalledVersionDecidesThePackageTypeAndWhatIsDeleted()
    {
        // Another version: the persistent bundles go, so Main comes from the streaming script.ab.
        Install("0.9.0");
        string bundle = Path.Combine(mRoot, "streaming", "android", "script.ab");
        Directory.CreateDirectory(Path.GetDirectoryName(bundle));
        // The streaming bundle is a zip whose script entry holds this test assembly's own bytes,
        // so Main can be loaded from it as a separate copy.
        using (ZipArchive zip = ZipFile.Open(bundle, ZipArchiveMode.Create))
        using (Stream s = zip.CreateEntry("script").Open())
            s.Write(File.ReadAllBytes(typeof(Main).Assembly.Location));
        Driver driver = Boot(false);
        Assert.Equal(1, driver._packageType);
        Assert.False(File.Exists(Persistent("driver.ab")));
        Assert.False(File.Exists(Persistent("script.ab")));
        // Index 1 is taken to be the script the Driver added after itself.
        MonoBehaviour main = driver.gameObject.GetComponentsInChildren<MonoBehaviour>(true)[1];
        Assert.Equal("Main", main.GetType().FullName);
        // A different assembly shows that Main came from the bundle and not from the test's own
        // reference.
        Assert.NotSame(typeof(Main).Assembly, main.GetType().Assembly);

        // The same version keeps both.
        PlayerLoop.Reset();
        // The scene was reset above; Install now overwrites the version file and recreates both
        // bundles.
        Install("1.0.0");
        Assert.Equal(0, Boot(true)._packageType);
        Assert.True(File.Exists(Persistent("driver.ab")));
        Assert.True(File.Exists(Persistent("script.ab")));
    }
}

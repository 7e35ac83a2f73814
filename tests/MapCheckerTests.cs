/*
 * Checks that MapChecker moves its character along the camera's yaw while W is held. The
 * character's height comes only from layer 8 colliders.
 */
using UnityEngine;
using Xunit;

public class MapCheckerTests : SceneTest
{
    static void Box(int layer, Vector3 center, Vector3 size)
    {
        GameObject go = new GameObject("Box");
        go.layer = layer;
        go.transform.position = center;
        go.AddComponent<BoxCollider>().size = size;
    }

    [Fact]
    public void WalksAlongTheCameraYawAndStandsOnTheGroundLayerOnly()
    {
        Camera cam = MainCamera();
        cam.transform.rotation = Quaternion.Euler(0, 90, 0);
        GameObject character = new GameObject("Character");
        character.transform.SetParent(cam.transform.parent);
        character.AddComponent<MapChecker>();
        // Ground with its top at 1 up to x 4, then a rock on Default with its top at 2.
        Box(8, new Vector3(0, 0.5f, 0), new Vector3(8, 1, 8));
        Box(0, new Vector3(6, 1, 0), new Vector3(4, 2, 4));

        PlayerLoop.keys.Add(KeyCode.W);
        PlayerLoop.Frame(0.5f);
        // At yaw 90 the forward direction is +x. Half a second moves the character 3, and the
        // ground's top puts y at 1.
        Near(new Vector3(3, 1, 0), character.transform.position);

        PlayerLoop.Frame(0.5f);
        // Past the ground's edge at x 4 and over the rock, whose top is at 2, the height stays 1.
        Near(new Vector3(6, 1, 0), character.transform.position);
    }
}

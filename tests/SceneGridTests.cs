/*
 * Checks both ends of the road grid. SceneRoadHelper samples colliders by layer and tag into rows
 * of cell kinds, and the draw helper turns such rows into gizmo lines and cubes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SceneGridTests : SceneTest
{
    static void Box(string layer, string tag, Vector3 min, Vector3 max)
    {
        GameObject go = new GameObject(tag);
        go.layer = LayerMask.NameToLayer(layer);
        go.tag = tag;
        go.transform.position = (min + max) * 0.5f;
        go.AddComponent<BoxCollider>().size = max - min;
    }

    [Fact]
    public void RoadListGivesEachCellTheKindOfItsFirstDecisiveCorner()
    {
        // Walkable ground with water, a safe patch and a rock at the corners x 2, 3 and 4 of the
        // first row, other ground from x 5.5, and nothing beyond z 1.5.
        Box("ground", "runable", new Vector3(-0.5f, -1, -0.5f), new Vector3(5.5f, 0, 1.5f));
        Box("ground", "Untagged", new Vector3(5.5f, -1, -0.5f), new Vector3(6.5f, 0, 1.5f));
        Box("Water", "water", new Vector3(1.8f, -1, -0.2f), new Vector3(2.2f, 0, 0.2f));
        Box("ground", "safe", new Vector3(2.8f, -1, -0.2f), new Vector3(3.2f, 0.1f, 0.2f));
        Box("Default", "obstruct", new Vector3(3.8f, 0, -0.2f), new Vector3(4.2f, 1, 0.2f));

        List<List<int>> road = SceneRoadHelper.GetCurSceneRoadList(1, Vector2.zero, new Vector2(6.9f, 2.9f));

        // Cell 0, with every corner on runable ground, is 1. The cells touching the water at x 2
        // are 2, and the cell starting at the safe patch is 3. The rock, the untagged ground and
        // the empty second row give 0.
        Assert.Equal(new[] { new List<int> { 1, 2, 2, 3, 0, 0 }, new List<int> { 0, 0, 0, 0, 0, 0 } }, road);
    }

    [Fact]
    public void GizmosDrawTheBorderTheGridLinesAndAColouredCubePerCell()
    {
        SceneGirdDrawHelper grid = new GameObject("SceneGrid").AddComponent<SceneGirdDrawHelper>();
        grid.RightTopPos = new Vector2(2, 2);
        grid.Height = 1;
        grid.IsDrawGrid = true;
        grid.DrawSceneRoad(new List<List<int>> { new List<int> { 0, 1 }, new List<int> { 2, 3 } });

        PlayerLoop.Frame(0.02f);
        // The green border is drawn first, then one grey line per inner row and column of the 2x2
        // grid at Height.
        string[] lines =
        {
            "DrawLine (0.00, 1.00, 2.00) (2.00, 1.00, 2.00) RGBA(0.000, 1.000, 0.000, 1.000)",
            "DrawLine (0.00, 1.00, 0.00) (2.00, 1.00, 0.00) RGBA(0.000, 1.000, 0.000, 1.000)",
            "DrawLine (0.00, 1.00, 0.00) (0.00, 1.00, 2.00) RGBA(0.000, 1.000, 0.000, 1.000)",
            "DrawLine (2.00, 1.00, 0.00) (2.00, 1.00, 2.00) RGBA(0.000, 1.000, 0.000, 1.000)",
            "DrawLine (0.00, 1.00, 1.00) (2.00, 1.00, 1.00) RGBA(0.500, 0.500, 0.500, 1.000)",
            "DrawLine (1.00, 1.00, 0.00) (1.00, 1.00, 2.00) RGBA(0.500, 0.500, 0.500, 1.000)"
        };
        // Each cell gets a flat cube 0.8 wide at its centre. Kind 0 is red, 1 green, 2 magenta and
        // 3 is (1, 0, 0.5), all at alpha 0.6.
        Assert.Equal(new List<string>(lines)
        {
            "DrawCube (0.50, 1.00, 0.50) (0.80, 0.00, 0.80) RGBA(1.000, 0.000, 0.000, 0.600)",
            "DrawCube (1.50, 1.00, 0.50) (0.80, 0.00, 0.80) RGBA(0.000, 1.000, 0.000, 0.600)",
            "DrawCube (0.50, 1.00, 1.50) (0.80, 0.00, 0.80) RGBA(1.000, 0.000, 1.000, 0.600)",
            "DrawCube (1.50, 1.00, 1.50) (0.80, 0.00, 0.80) RGBA(1.000, 0.000, 0.500, 0.600)"
        }, PlayerLoop.record);

        grid.DrawSceneRoad(null);
        PlayerLoop.Frame(0.02f);
        // Without a road, the border and grid lines are still drawn but no cubes.
        Assert.Equal(lines, PlayerLoop.record);
    }
}

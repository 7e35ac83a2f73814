/*
 * Draws editor gizmos for a flat rectangle at a fixed Height, reading each Vector2 as world X and
 * Z: a green outline, an optional gray grid, and one colored cube per cell of a road grid.
 * DrawSceneRoad only stores that grid by reference, and it is drawn again on every gizmo repaint
 * until it is replaced.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneGirdDrawHelper : MonoBehaviour
{
    /// <summary>
    /// Cell size in world units, shared by the grid line spacing, cube placement and cube size.
    /// </summary>
    private static float _gridAccuracy = 1f;
    public bool IsDrawGrid = false;


    /// <summary>
    /// Rows run along Z and columns along X; 1 is walkable, 2 water, 3 safe, and any other value
    /// blocked.
    /// </summary>
    private List<List<int>> _roads;

    public Vector2 RightTopPos = new Vector2(100, 100);

    public Vector2 LeftBottomPos { get; private set; }

    public float Height = 100;

    /// <summary>
    /// Cubes are 80% of a cell wide and flat, leaving gaps between neighbours.
    /// </summary>
    private Vector3 _roadGridSize = new Vector3(_gridAccuracy * 0.8f, 0, _gridAccuracy * 0.8f);

    public SceneGirdDrawHelper()
    {
        LeftBottomPos = Vector2.zero;
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(new Vector3(LeftBottomPos.x, Height, RightTopPos.y),
            new Vector3(RightTopPos.x, Height, RightTopPos.y));
        Gizmos.DrawLine(new Vector3(LeftBottomPos.x, Height, LeftBottomPos.y),
            new Vector3(RightTopPos.x, Height, LeftBottomPos.y));
        Gizmos.DrawLine(new Vector3(LeftBottomPos.x, Height, LeftBottomPos.y),
            new Vector3(LeftBottomPos.x, Height, RightTopPos.y));
        Gizmos.DrawLine(new Vector3(RightTopPos.x, Height, LeftBottomPos.y),
            new Vector3(RightTopPos.x, Height, RightTopPos.y));

        if (IsDrawGrid)
        {
            Gizmos.color = Color.gray;
            // Lines start one step past the floored edge and stop before the far edge, so they
            // never overlap the outline; edges at 0 and 100 give lines at 1 to 99.
            float start = Mathf.Floor(LeftBottomPos.y) + _gridAccuracy;
            while (start < RightTopPos.y)
            {
                Gizmos.DrawLine(new Vector3(LeftBottomPos.x, Height, start),
                    new Vector3(RightTopPos.x, Height, start));
                start += _gridAccuracy;
            }

            float end = Mathf.Floor(LeftBottomPos.x) + _gridAccuracy;
            while (end < RightTopPos.x)
            {
                Gizmos.DrawLine(new Vector3(end, Height, LeftBottomPos.y),
                    new Vector3(end, Height, RightTopPos.y));
                end += _gridAccuracy;
            }
        }

        if (_roads != null)
        {
            var minX = (int)LeftBottomPos.x;
            var minZ = (int)LeftBottomPos.y;
            for (int i = 0; i < _roads.Count; i++)
            {
                var row = _roads[i];
                for (int j = 0; j < row.Count; j++)
                {
                    // With the origin at 0, row 2, column 3 centers at X 3.5, Z 2.5; cells whose
                    // center passes the top-right corner are skipped.
                    var realPosX = minX + j * _gridAccuracy + _gridAccuracy / 2;
                    var realPosZ = minZ + i * _gridAccuracy + _gridAccuracy / 2;
                    if (realPosX <= RightTopPos.x && realPosZ <= RightTopPos.y)
                    {
                        bool isRunable = row[j] == 1;
                        bool isWater = row[j] == 2;
                        bool isSafe = (row[j] == 3);
                        // Walkable shows green, water magenta, safe (1, 0, 0.5), and blocked red.
                        var r = isWater || isSafe ? 1 : (isRunable ? 0 : 1);
                        var g = (!isWater && !isSafe && isRunable) ? 1 : 0;
                        float b = isWater ? 1 : (isSafe ? 0.5f : 0);
                        float a = 0.6f;
                        Gizmos.color = new Color(r, g, b, a);
                        Gizmos.DrawCube(new Vector3(realPosX, Height, realPosZ), _roadGridSize);
                    }
                }
            }
        }
    }

    public void DrawSceneRoad(List<List<int>> roads)
    {
        _roads = roads;
    }
}

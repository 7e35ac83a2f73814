/*
 * Builds a grid of cell codes over an XZ rectangle by casting rays down at each cell's corners and
 * reading the layers and tags of what they hit. The outer list is rows by Z and the inner list
 * columns by X, the layout and 0 to 3 codes that SceneGirdDrawHelper colors.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SceneRoadHelper
{
    public static List<List<int>> GetCurSceneRoadList(float gridAccuracy, Vector2 leftBottom, Vector2 rightTop)
    {
        int minX = (int)leftBottom.x;
        int minZ = (int)leftBottom.y;
        int maxX = (int)rightTop.x;
        int maxZ = (int)rightTop.y;
        // Bounds are truncated first: X from 0.7 to 100.9 at accuracy 1 gives 100 columns, and a
        // partial last cell is dropped.
        int xgridCount = (int)((maxX - minX) / gridAccuracy);
        int zgridCount = (int)((maxZ - minZ) / gridAccuracy);

        var result = new List<List<int>>();
        //标记可行走设为1
        for (int j = 0; j < zgridCount; j++)
        {
            var row = new List<int>();
            for (int i = 0; i < xgridCount; i++)
            {
                float startX = minX + i * gridAccuracy;
                float startZ = minZ + j * gridAccuracy;
                bool isRun = true;
                bool isWater = false;
                bool isSafe = false;
                // Corners go (x, z), (x+a, z), (x+a, z+a), (x, z+a); rays start at height 100 and
                // reach 1000 units down.
                for (int n = 0; n < 4; n++)
                {
                    var ray = new Ray(
                        new Vector3(
                            startX + ((n == 1 || n == 2) ? gridAccuracy : 0),
                            100,
                            startZ + ((n == 2 || n == 3) ? gridAccuracy : 0)
                        ),
                        Vector3.down);

                    RaycastHit hit;
                    // An obstruct hit on Default blocks the cell whatever the other layers hold.
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("Default"))))
                    {
                        if (hit.collider.gameObject.CompareTag("obstruct"))
                        {
                            isRun = false;
                            isWater = false;
                            isSafe = false;
                            break;
                        }
                    }
                    // Ground is tested only when the Water layer has no hit; a runable corner
                    // moves on to the next corner, and the first corner that decides ends the
                    // loop.
                    if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("Water"))))
                    {
                        if (hit.collider.gameObject.CompareTag("water"))
                        {
                            isWater = true;
                            break;
                        }
                    }
                    else if (Physics.Raycast(ray, out hit, 1000, (1 << LayerMask.NameToLayer("ground"))))
                    {
                        if (hit.collider.gameObject.CompareTag("safe"))
                        {
                            isSafe = true;
                            break;
                        }
                        else if (hit.collider.gameObject.CompareTag("runable"))
                        {
                        }
                        else
                        {
                            isRun = false;
                            break;
                        }
                    }
                    else
                    {
                        isRun = false;
                        break;
                    }
                }

                row.Add(isWater ? 2 : (isSafe ? 3 : (isRun ? 1 : 0)));
            }

            result.Add(row);
        }

        return result;
    }
}

/*
 * Builds a random room on several Unity tilemaps: a width-by-height floor ringed by wall tiles,
 * then 2 to 4 distinct obstacle patterns drawn from seven shapes. The pattern ids are drawn,
 * sorted and joined into a string key. That key is checked against ignoreObstacleList to reject a
 * combination and against specialObstacleList to pick how the obstacles are painted. Every shape
 * is laid out on a grid whose step is height/6, and all coordinates are shifted by
 * startPointOffset. The obstacle cells then go onto one of three tilemaps, chosen by the key and a
 * random roll, and the chosen ids and count stay in randomObstacleIdList and randomObstacleCount
 * after the call.
 */
using System;
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public partial class TilemapManager : MMSingleton<TilemapManager>, MMEventListener<MMGameEvent>,MMEventListener<MMSaveGameEvent>
{
    #region 新场景生成

    /*
     * 0 上下
     * 1 上下中空
     * 2 左右中空
     * 3 上下对称错位
     * 4 左右对称错位
     * 5 中空
     * 6 中空
     */

    /// <summary>
    /// 随机生成默认障碍矩形 sideLength*sideLength
    /// </summary>
    public void GenerateRandomDefaultObstacleRectangle()
    {
        isEmptyRoom = false;
        //bottomWall和underGround的tilebase不一样
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // Cells on the outer ring (first or last column or row) become wall and the rest
                // become floor. For example, with width 20 and height 18, columns 0 and 19 and
                // rows 0 and 17 are wall, and the 18 by 16 interior is floor.
                if (i != 0&&j!=0 && i != width-1&&j!=height-1)
                {
                    // Floor here uses the first ground tile in the current scene's list, and the
                    // grid is shifted by startPointOffset so the room can sit anywhere on the
                    // tilemap.
                    groundTilemap.SetTile(new Vector3Int(i +startPointOffset.x, j+startPointOffset.y, 0), groundTilebaseList[CurrentScene][0]);
                }
                else
                {
                    bottomWallTilemap.SetTile(new Vector3Int(i+startPointOffset.x, j+startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);   
                }
            }
        }

        // The roll is made up front but only read when the key turns out to be special; then
        // values 0 to 50 (51 of 100) switch the obstacles to wall tiles.
        int wallRoll = UnityEngine.Random.Range(0, 100);
        //特殊关卡要随机生成一次
        bool isHasWaterPool = false;
        // Range with int arguments excludes the maximum, so 2, 3 or 4 patterns are chosen.
        randomObstacleCount = UnityEngine.Random.Range(2, 5);
        string randomId;
        // The whole combination is redrawn until its key is not in ignoreObstacleList, and both
        // the id list and the key are reset at the start of each attempt.
        do
        {
            randomId = "";
            randomObstacleIdList.Clear();
            // Draws ids 0 to 6 and drops repeats until the target count is reached, so the list
            // holds distinct ids.
            while (randomObstacleIdList.Count < randomObstacleCount)
            {
                int id = UnityEngine.Random.Range(0, 7);
                if (!randomObstacleIdList.Contains(id))
                {
                    randomObstacleIdList.Add(id);
                }
            }
            // Sorting makes the key independent of draw order, so draws 5, 1, 3 and 3, 5, 1 both
            // give "135", the form the ignore and special lists are matched against.
            randomObstacleIdList.Sort();
            for (int i = 0; i < randomObstacleIdList.Count; i++)
            {
                randomId += randomObstacleIdList[i];
            }
        } while (ignoreObstacleList.Contains(randomId));

        // A special key may switch to the wall treatment; for every other key isHasWaterPool stays
        // false.
        if (specialObstacleList.Contains(randomId))
        {
            isHasWaterPool = wallRoll <=50;
        }

        //根据id的值
        List<Vector3Int> obstacleRectPoints = new List<Vector3Int>();
        // Every shape is placed on this step, which is used for both x and y. With height 18 the
        // step is 3, so pattern cells lie between 3 and 15 on each axis and the centre line is 9.
        // If height is under 6 the step is 0 and every loop range below is empty.
        int spaceX = height/6;
        for (int i = 0; i < randomObstacleIdList.Count; i++)
        {
            int id = randomObstacleIdList[i];
            switch (id)
            {
                // Four corner brackets, each a horizontal and a vertical run of spaceX cells. With
                // step 3 the runs cover 3..5 and 13..15 along rows and columns 3 and 15. Each
                // corner cell is added twice, which only sets the same tile again.
                case 0:
                    for (int j = spaceX; j < spaceX*2; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX+startPointOffset.y, 0));
                    }
                    for (int j = spaceX; j < spaceX*2; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*5+startPointOffset.y, 0));
                    }    
                    for (int j = spaceX*4+1; j < spaceX*5+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX+startPointOffset.y, 0));
                    }
                    for (int j = spaceX*4+1; j < spaceX*5+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*5+startPointOffset.y, 0));
                    }
                    
                    for (int j = spaceX; j < spaceX*2; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX+startPointOffset.x, j+startPointOffset.y, 0));
                    }
                    for (int j = spaceX; j < spaceX*2; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX*5+startPointOffset.x, j+startPointOffset.y, 0));
                    }    
                    for (int j = spaceX*4+1; j < spaceX*5+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX+startPointOffset.x, j+startPointOffset.y, 0));
                    }
                    for (int j = spaceX*4+1; j < spaceX*5+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX*5+startPointOffset.x, j+startPointOffset.y, 0));
                    }
                    
                    break;
                // Half walls on each side, offset around the centre line. With step 3, top row 15
                // gets x 6..8, bottom row 3 gets x 10..12, the left column gets y 6..8 and the
                // right column gets y 10..12, leaving cell 9 of each side open.
                case 1:
                    for (int j = spaceX*2; j < spaceX*3; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*5+startPointOffset.y, 0));
                    }
                    for (int j = spaceX*3+1; j < spaceX*4+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX+startPointOffset.y, 0));
                    }   
                    for (int j = spaceX*2; j < spaceX*3; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX+startPointOffset.x, j+startPointOffset.y, 0));
                    }
                    for (int j = spaceX*3+1; j < spaceX*4+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX*5+startPointOffset.x, j+startPointOffset.y, 0));
                    }
                    
                    break;
                // This is the mirror of case 1: it fills the run that case 1 leaves out on each
                // side, again without the centre cell.
                case 2:
                    for (int j = spaceX*2; j < spaceX*3; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX*5+startPointOffset.x, j+startPointOffset.y, 0));
                    }
                    for (int j = spaceX*3+1; j < spaceX*4+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX+startPointOffset.x, j+startPointOffset.y, 0));
                    }   
                    for (int j = spaceX*2; j < spaceX*3; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX+startPointOffset.y, 0));
                    }
                    for (int j = spaceX*3+1; j < spaceX*4+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*5+startPointOffset.y, 0));
                    }
                    
                    break;
                // Four short diagonals, one per corner, each running from a corner of the pattern
                // area toward the centre. With step 3, the lower-left one is (3,3), (4,4), (5,5).
                case 3:
                    int cnt = 0;
                    for (int j = spaceX; j < spaceX*2; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX+cnt+startPointOffset.y, 0));
                        cnt++;
                    }
                    cnt = 0;
                    for (int j = spaceX; j < spaceX*2; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*5-cnt+startPointOffset.y, 0));
                        cnt++;
                    }
                    // Counting cnt down instead of up flips the slope, so the right-hand diagonals
                    // mirror the left-hand ones, e.g. (13,5), (14,4), (15,3) with step 3.
                    cnt = spaceX-1;
                    for (int j = spaceX*4+1; j < spaceX*5+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX+cnt+startPointOffset.y, 0));
                        cnt--;
                    }    
                    cnt = spaceX-1;
                    for (int j = spaceX*4+1; j < spaceX*5+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*5-cnt+startPointOffset.y, 0));
                        cnt--;
                    }
                    break;
                
                // An X reaching from the ring at 2*spaceX to the middle. With step 3, one arm is
                // (6,6), (7,7), (8,8) and the opposite arm is (10,10), (11,11), (12,12).
                case 4:
                    cnt = 0;
                    for (int j = spaceX*2; j < spaceX*3; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*2+cnt+startPointOffset.y, 0));
                        cnt++;
                    }
                    cnt = 0;
                    for (int j = spaceX*2; j < spaceX*3; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*4-cnt+startPointOffset.y, 0));
                        cnt++;
                    }
                    cnt = spaceX-1;
                    for (int j = spaceX*3+1; j < spaceX*4+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*2+cnt+startPointOffset.y, 0));
                        cnt--;
                    }    
                    cnt = spaceX-1;
                    for (int j = spaceX*3+1; j < spaceX*4+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*4-cnt+startPointOffset.y, 0));
                        cnt--;
                    }
                    // No loop covers column 3*spaceX, so the centre of the X is added on its own,
                    // at (9,9) with step 3.
                    obstacleRectPoints.Add(new Vector3Int(spaceX*3+startPointOffset.x, spaceX*3+startPointOffset.y, 0));
                    break;
                    
                // A plus sign through the centre spanning 2*spaceX to 4*spaceX on both axes. The
                // loops skip column and row 3*spaceX, so the centre cell is added at the end.
                case 5:
                    for (int j = spaceX*2; j < spaceX*3; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*3+startPointOffset.y, 0));
                    } 
                    for (int j = spaceX*3+1; j < spaceX*4+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*3+startPointOffset.y, 0));
                    }    
                    for (int j = spaceX*2; j < spaceX*3; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX*3+startPointOffset.x, j+startPointOffset.y, 0));
                    } 
                    for (int j = spaceX*3+1; j < spaceX*4+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX*3+startPointOffset.x, j+startPointOffset.y, 0));
                    } 
                    obstacleRectPoints.Add(new Vector3Int(spaceX*3+startPointOffset.x, spaceX*3+startPointOffset.y, 0));
                    break; 
                
                // The outer arms of a plus along the centre lines, from spaceX to 2*spaceX-1 and
                // from 4*spaceX+1 to 5*spaceX, with the middle left open. With step 3, the arms
                // cover 3..5 and 13..15.
                case 6:
                    for (int j = spaceX; j < spaceX*2; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*3+startPointOffset.y, 0));
                    } 
                    for (int j = spaceX*4+1; j < spaceX*5+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(j+startPointOffset.x, spaceX*3+startPointOffset.y, 0));
                    }    
                    for (int j = spaceX; j < spaceX*2; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX*3+startPointOffset.x, j+startPointOffset.y, 0));
                    } 
                    for (int j = spaceX*4+1; j < spaceX*5+1; j++)
                    {
                        obstacleRectPoints.Add(new Vector3Int(spaceX*3+startPointOffset.x, j+startPointOffset.y, 0));
                    } 
                    break; 
            }
 
        }

        // Cases 1 and 2 together leave one gap at the middle of each side, and these four cells
        // close them. With step 3, the top row becomes one unbroken run from x 6 to 12.
        if (randomObstacleIdList.Contains(1)&&randomObstacleIdList.Contains(2))
        {
            obstacleRectPoints.Add(new Vector3Int(spaceX+startPointOffset.x, spaceX*3+startPointOffset.y, 0));
            obstacleRectPoints.Add(new Vector3Int(spaceX*5+startPointOffset.x, spaceX*3+startPointOffset.y, 0));
            
            obstacleRectPoints.Add(new Vector3Int(spaceX*3+startPointOffset.x, spaceX+startPointOffset.y, 0));
            obstacleRectPoints.Add(new Vector3Int(spaceX*3+startPointOffset.x, spaceX*5+startPointOffset.y, 0));
        }

        //水坑类
        for (int i = 0; i < obstacleRectPoints.Count; i++)
        {
            // One treatment applies to the whole layout: a special key with a roll of 50 or less
            // paints every cell as wall, and any other special key paints holes. Floor tiles set
            // earlier are not cleared at these cells, because each obstacle goes onto its own
            // tilemap.
            if (isHasWaterPool)
            {
                // The same wall tile as the outer ring is used, so these cells look like the
                // border wall.
                bottomWallTilemap.SetTile(obstacleRectPoints[i], bottomWallTilebase[CurrentScene]);   
            }
            else if (specialObstacleList.Contains(randomId))
            {
                holesTilemap.SetTile(obstacleRectPoints[i],holesTilebase[CurrentScene]);
            }
            else 
            {
                // Outside the special sets, obstacles are only decoration on the special-terrain
                // layer, so the floor underneath stays walkable.
                specialTerrainTilemap.SetTile(obstacleRectPoints[i],groundDecorationTilebase[CurrentScene]);
            }
        }
    }
    #endregion
}

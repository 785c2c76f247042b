/*
 * Builds a walled rectangular room on the tilemaps, then cuts rows of rectangular notches into two
 * opposite sides of it. The sides depend on aspectRatio: wide rooms are notched on the left and
 * right edges, with notches spaced along y, and other rooms on the rows y = 0 and y = height - 1,
 * with notches spaced along x. Both methods first fill width × height cells at startPointOffset,
 * with floor inside and wall on the border. They then draw an odd notch count, a spacing, a notch
 * width and a depth, and store these in class fields rather than locals.
 * GenerateSymmetricalGapRectangle cuts every notch offset on both sides, while
 * GenerateStaggeredGapRectangle cuts each offset on only one side, alternating sides. A roll then
 * picks the style: either notches are carved out of the room and outlined with wall, or the outer
 * wall stays and the notch cells are repainted on a separate terrain layer, always leaving the
 * middle offset uncut.
 */
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;
using Random = UnityEngine.Random;

public partial class TilemapManager : MMSingleton<TilemapManager>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent>
{
    /// <summary>
    /// 对称豁口矩形
    /// </summary>
    public void GenerateSymmetricalGapRectangle()
    {
        // Clears the shared empty-room flag, because every path through this method paints tiles;
        // nothing here sets it back.
        isEmptyRoom = false;
        
        //生成矩形房间
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Cells on the outermost ring (x or y equal to 0 or to the last index) become wall
                // and everything inside becomes floor. With width 30 and height 20 the walls are
                // columns 0 and 29 and rows 0 and 19. Every coordinate is shifted by
                // startPointOffset, so local (0,0) lands on that cell.
                if (!(x == 0 || x == width - 1 || y == 0 || y == height - 1))
                {
                    // CurrentScene indexes both groundTilebaseList and bottomWallTilebase (and
                    // later the hole and decoration tables), so it must be a valid index into all
                    // of them before this runs.
                    groundTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundTilebaseList[CurrentScene][0]);
                }
                else
                {
                    bottomWallTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                }
            }
        }

        //有70%的几率左右对称
        bool isSymmetry = Random.Range(0, 100) <= 70;
        
        bool isFill = false;
        
        //宽大于高
        if (aspectRatio >= 1.0f)
        {
            //左右豁口必须成对，所以是奇数个
            do
            {
                // Int Random.Range excludes its upper bound, so the count is drawn from 3 to
                // (height - 4) / 6 and redrawn until it is odd. With height 40 the range is 3 to
                // 6, and only 3 or 5 survive. An odd count leaves one middle slot, which is
                // skipped below, so the other notches split evenly on either side of it.
                singleSideGapCount = Random.Range(3, (height - 4)/(6) + 1);
            } while (singleSideGapCount%2 == 0);
            
            //生成竖线左右双侧豁口距离 大于等于4，且在不超过可生成的最大距离范围内
            singleSideGapDistance = Random.Range(4, ((height - 4) / singleSideGapCount) - 2 + 1);
            //根据竖线数量与竖线距离，反推竖线宽度
            singleSideGapWidth = ((height - 4) / singleSideGapCount) - singleSideGapDistance;
            //生成竖线左右双侧豁口深度
            singleSideGapDepth = Mathf.RoundToInt(Random.Range((width * 0.25f), (width * 0.4f) + 1));
            
            //生成竖线的起始长度
            singleSideStartingLength = Mathf.RoundToInt(singleSideGapDistance + (height - (singleSideGapCount * singleSideGapWidth) - singleSideGapDistance * (singleSideGapCount + 1)) / 2.0f);
            
            //如果左右对称
            if (isSymmetry)
            {
                //生成左侧豁口
                for (int i = 0; i < singleSideGapCount; i++)
                {
                    //保证竖线数量只有1个时，不会在中间处生成豁口
                    if (i != singleSideGapCount / 2)
                    {
                        // Each slot is distance + width rows long, and singleSideStartingLength
                        // centres the whole run. With height 40, count 3, distance 6 and width 6,
                        // the start is round(6 + (40 - 18 - 24) / 2) = 5, so slot i begins at 5 +
                        // 12i. That gives rows 5–10 and 29–34, skips 17–22 in the middle, and
                        // leaves five spare rows at each end.
                        int LeftStartingPointOfGap = singleSideStartingLength + i * singleSideGapWidth + i * singleSideGapDistance;
                        // Depth is a float drawn between 25% of width and 40% of width plus one,
                        // then rounded. Width 30 gives 8 to 13 columns, counted from the outer
                        // wall at x = 0 inward.
                        for (int x = 0; x < singleSideGapDepth; x++)
                        {
                            // The distance was drawn from 4 to (height - 4) / count - 2, and the
                            // width takes the rest of that share, so a notch always spans at least
                            // two rows.
                            for (int y = LeftStartingPointOfGap; y < LeftStartingPointOfGap + singleSideGapWidth; y++)
                            {
                                //删除原本的瓦片
                                if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                {
                                    // This first pass removes ground if present, otherwise wall.
                                    // The room fill gave each cell one of the two, so the whole
                                    // notch is emptied, including its stretch of the outer wall at
                                    // x = 0.
                                    groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                }
                                else if (bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                {
                                    bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                }

                                //开始描边
                                if (x == singleSideGapDepth - 1 || y == LeftStartingPointOfGap || y == LeftStartingPointOfGap + singleSideGapWidth - 1)
                                {
                                    //删除原本的瓦片
                                    if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        // The inner end column (x = depth - 1) and the notch's
                                        // first and last rows are turned into wall, so the room
                                        // boundary now wraps around the notch. Only rows strictly
                                        // between stay empty: a width of 6 leaves 4 open rows, and
                                        // a width of 2 leaves none, only a two-row block of wall.
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    
                                    // Wall is added only where none is present. This puts the
                                    // border wall back at x = 0 on the notch's first and last
                                    // rows, which the clearing pass had just removed.
                                    if (!bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }                    
                    }
                }
                
                //生成右侧豁口
                for (int i = 0; i < singleSideGapCount; i++)
                {
                    //保证竖线数量只有1个时，不会在中间处生成豁口
                    if (i != singleSideGapCount / 2)
                    {
                        // The right side reuses the same slot offsets, so each left notch has a
                        // mirror partner on exactly the same rows.
                        int RightStartingPointOfGap = singleSideStartingLength + i * singleSideGapWidth + i * singleSideGapDistance;
                        // The right notch covers the last depth columns, from width - depth to the
                        // border at width - 1. With width 30 and depth 10, that is columns 20 to
                        // 29.
                        for (int x = width - singleSideGapDepth; x < width; x++)
                        {
                            for (int y = RightStartingPointOfGap; y < RightStartingPointOfGap + singleSideGapWidth; y++)
                            {
                                //删除原本的瓦片
                                if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                {
                                    // Clearing works as on the left, so the border column x =
                                    // width - 1 is emptied across the notch before the outline
                                    // restores its two end rows.
                                    groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                }
                                else if (bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                {
                                    bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                }
    
                                //开始描边
                                if (x == width - singleSideGapDepth || y == RightStartingPointOfGap || y == RightStartingPointOfGap + singleSideGapWidth - 1)
                                {
                                    //删除原本的瓦片
                                    if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        // Here the inner end is the lowest column, x = width -
                                        // depth, because this notch grows inward from the right
                                        // wall.
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    
                                    if (!bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }                    
                    }
                }
            }
            //如果左右不对称
            else
            {
                //生成左侧豁口
                for (int i = 0; i < singleSideGapCount; i++)
                {
                    //保证竖线数量只有1个时，不会在中间处生成豁口
                    if (i != singleSideGapCount / 2)
                    { 
                        // Reached when the 0–99 roll came out above 70. The room outline is kept,
                        // and the notch only replaces floor, using the same slots and depth as the
                        // walled style.
                        int LeftStartingPointOfGap = singleSideStartingLength + i * singleSideGapWidth + i * singleSideGapDistance;
              
                        for (int x = 0; x < singleSideGapDepth; x++)
                        {
                            for (int y = LeftStartingPointOfGap; y < LeftStartingPointOfGap + singleSideGapWidth; y++)
                            {
                                // Column 0 is skipped so the outer wall stays unbroken across the
                                // notch. Depth still counts from the border, so only depth - 1
                                // columns are repainted, e.g. 9 columns for depth 10.
                                if (x == 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    //删除原本的瓦片
                                    groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    // Both layers are cleared unconditionally rather than
                                    // first-match, so no floor or wall is left under the painted
                                    // cell.
                                    bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    
                                    if (isFill)
                                    {
                                        holesTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), holesTilebase[CurrentScene]);
                                    }
                                    else
                                    {
                                        // No outline is drawn in this style, so the painted patch
                                        // borders the floor rows directly above and below it.
                                        specialTerrainTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundDecorationTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }                    
                    }
                }
                
                //生成右侧豁口
                for (int i = 0; i < singleSideGapCount; i++)
                {
                    //保证竖线数量只有1个时，不会在中间处生成豁口
                    if (i != singleSideGapCount / 2)
                    { 
                        // Same offsets as the left side, so the painted patches on the two walls
                        // face each other row for row.
                        int RightStartingPointOfGap = singleSideStartingLength + i * singleSideGapWidth + i * singleSideGapDistance;
              
                        for (int x = width - singleSideGapDepth; x < width; x++)
                        {
                            for (int y = RightStartingPointOfGap; y < RightStartingPointOfGap + singleSideGapWidth; y++)
                            {
                                // x = width - 1 is the right border wall and is skipped for the
                                // same reason as column 0 on the left, leaving columns width -
                                // depth to width - 2 painted.
                                if (x == width - 1)
                                {
                                    continue;
                                }
                                else
                                {
                                    //删除原本的瓦片
                                    groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    
                                    if (isFill)
                                    {
                                        holesTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), holesTilebase[CurrentScene]);
                                    }
                                    else
                                    {
                                        specialTerrainTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundDecorationTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }                    
                    }
                }
            }
        }
        //高大于宽
        else
        {
            //上下豁口必须成对，所以是奇数个
            do
            {
                // Same parameter scheme with the axes swapped. The count runs from 3 to (width -
                // 4) / 6 and is kept odd, the slots run along x, and depth is 25% to 40% of
                // height, measured inward from y = 0 and from y = height - 1.
                singleSideGapCount = Random.Range(3, (width - 4)/(6) + 1);
            } while (singleSideGapCount%2 == 0);
            
            //生成横线上下双侧豁口距离 大于等于4，且在不超过可生成的最大距离范围内
            singleSideGapDistance = Random.Range(4, ((width - 4) / singleSideGapCount) - 2 + 1);
            //根据横线数量与横线距离，反推横线宽度
            singleSideGapWidth = ((width - 4) / singleSideGapCount) - singleSideGapDistance;
            //生成横线上下双侧豁口深度
            singleSideGapDepth = Mathf.RoundToInt(Random.Range((height * 0.25f), (height * 0.4f) + 1));
            
            //生成横线的起始长度
            singleSideStartingLength = Mathf.FloorToInt(singleSideGapDistance + (width - (singleSideGapCount * singleSideGapWidth) - singleSideGapDistance * (singleSideGapCount + 1)) / 2.0f);
            
           //如果上下对称
            if (isSymmetry)
            { 
                //生成上侧豁口
                for (int i = 0; i < singleSideGapCount; i++)
                {
                    //保证横线数量只有1个时，不会在中间处生成豁口
                    if (i != singleSideGapCount / 2)
                    { 
                        // Slot starts come from singleSideStartingLength, which on this axis is
                        // floored rather than rounded. With room width 41, count 3, distance 6 and
                        // notch width 6, it is 6 + (41 - 18 - 24) / 2 = 5.5; flooring gives 5,
                        // where RoundToInt would give 6.
                        int TopStartingPointOfGap = singleSideStartingLength + i * singleSideGapWidth + i * singleSideGapDistance;
                        // Each top notch spans the slot's columns and rows 0 to depth - 1, so it
                        // cuts into the border row at y = 0.
                        for (int x = TopStartingPointOfGap; x < TopStartingPointOfGap + singleSideGapWidth; x++)
                        {
                            for (int y = 0; y < singleSideGapDepth; y++)
                            {
                                //删除原本的瓦片
                                if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                {
                                    // The first-match clearing empties the notch, including the
                                    // border row y = 0, before the outline below redraws its
                                    // edges.
                                    groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                }
                                else if (bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                {
                                    bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                }
                                
                                //开始描边
                                if (x == TopStartingPointOfGap || x == TopStartingPointOfGap + singleSideGapWidth - 1 || y == singleSideGapDepth - 1)
                                {
                                    //删除原本的瓦片
                                    if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        // The two side columns and row y = depth - 1 become the
                                        // notch's wall outline, so only the interior columns stay
                                        // open to the outside.
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                                                            
                                    // Adding wall only where missing restores the border cells at
                                    // y = 0 in the notch's two side columns.
                                    if (!bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                                        }
                                }
                            }
                        }                    
                    }
                }
                
                //生成下侧豁口
                for (int i = 0; i < singleSideGapCount; i++)
                {
                    //保证横线数量只有1个时，不会在中间处生成豁口
                    if (i != singleSideGapCount / 2)
                    { 
                        // Bottom notches reuse the top offsets, so each one mirrors a top notch
                        // across the same columns.
                        int BottomStartingPointOfGap = singleSideStartingLength + i * singleSideGapWidth + i * singleSideGapDistance;
                        for (int x = BottomStartingPointOfGap; x < BottomStartingPointOfGap + singleSideGapWidth; x++)
                        {
                            // Rows run from height - depth to height - 1. With height 30 and depth
                            // 10, that is rows 20 to 29.
                            for (int y = height - singleSideGapDepth; y < height; y++)
                            {
                                //删除原本的瓦片
                                if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                {
                                    groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                }
                                else if (bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                {
                                    bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                }
                                
                                //开始描边
                                if (x == BottomStartingPointOfGap || x == BottomStartingPointOfGap + singleSideGapWidth - 1 || y == height - singleSideGapDepth)
                                {
                                    //删除原本的瓦片
                                    if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        // The inner end here is y = height - depth, the lowest row
                                        // of the bottom notch, which mirrors y = depth - 1 at the
                                        // top.
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    
                                    if (!bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            // This also puts back the border wall at y = height -
                                            // 1 in the notch's side columns.
                                            bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                                        }
                                }
                            }
                        } 
                    }
                }
            }
            //如果上下不对称
            else
            {
                //生成上侧豁口
                for (int i = 0; i < singleSideGapCount; i++)
                {
                    //保证横线数量只有1个时，不会在中间处生成豁口
                    if (i != singleSideGapCount / 2)
                    { 
                        // Same slot columns as the walled style, but in this branch the border row
                        // is preserved and the cells are repainted instead of cut.
                        int TopStartingPointOfGap = singleSideStartingLength + i * singleSideGapWidth + i * singleSideGapDistance;
                        for (int x = TopStartingPointOfGap; x < TopStartingPointOfGap + singleSideGapWidth; x++)
                        {
                            for (int y = 0; y < singleSideGapDepth; y++)
                            {
                                // Row 0 is the border wall and is skipped, so rows 1 to depth - 1
                                // are painted.
                                if (y == 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    //删除原本的瓦片
                                    groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    // Floor and wall are both removed first, so the painted tile
                                    // is the only thing left in the cell.
                                    bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    
                                    if (isFill)
                                    {
                                        holesTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), holesTilebase[CurrentScene]);
                                    }
                                    else
                                    {
                                        specialTerrainTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundDecorationTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }                    
                    }
                }
                
                //生成下侧豁口
                for (int i = 0; i < singleSideGapCount; i++)
                {
                    //保证横线数量只有1个时，不会在中间处生成豁口
                    if (i != singleSideGapCount / 2)
                    { 
                        // Bottom patches reuse the top offsets, giving matching patches on both
                        // long walls.
                        int BottomStartingPointOfGap = singleSideStartingLength + i * singleSideGapWidth + i * singleSideGapDistance;
                        for (int x = BottomStartingPointOfGap; x < BottomStartingPointOfGap + singleSideGapWidth; x++)
                        {
                            for (int y = height - singleSideGapDepth; y < height; y++)
                            {
                                // Row height - 1 is the border and stays wall, so painting covers
                                // height - depth to height - 2.
                                if (y == height - 1)
                                {
                                    continue;
                                }
                                else
                                {
                                    //删除原本的瓦片
                                    groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    
                                    if (isFill)
                                    {
                                        holesTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), holesTilebase[CurrentScene]);
                                    }
                                    else
                                    {
                                        // Cells around the patch keep their floor, so the patch
                                        // sits inside the walkable area rather than being walled
                                        // off.
                                        specialTerrainTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundDecorationTilebase[CurrentScene]);
                                    }
                                }
                            }
                        } 
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// 交错豁口矩形
    /// </summary>
    public void GenerateStaggeredGapRectangle()
    {
        // Same room fill as the symmetric variant, but the notch parameters drawn below go into
        // the doubleSide fields.
        isEmptyRoom = false;
        
        //生成矩形房间
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (!(x == 0 || x == width - 1 || y == 0 || y == height - 1))
                {
                    groundTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundTilebaseList[CurrentScene][0]);
                }
                else
                {
                    bottomWallTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                }
            }
        }

        //有70%的几率左右对称
        bool isSymmetry = Random.Range(0, 100) <= 70;
        
        // isInvert starts false on every call, so the parity flip below happens once per call, at
        // the middle slot.
        bool isFill = false;

        //反向豁口是否出现一次
        bool isInvert = false;
        
        //宽大于高
        if (aspectRatio >= 1.0f)
        {
            //左右豁口必须成对，所以是奇数个
            do
            {
                // The count is drawn as in the symmetric variant (odd, 3 to (height - 4) / 6), but
                // depth is larger: 40% to 70% of width plus one, e.g. 12 to 22 columns for width
                // 30. Past half the width, a left notch and the next right notch reach beyond the
                // centre column and overlap in x.
                doubleSideGapCount = Random.Range(3, (height - 4)/(6) + 1);
            } while (doubleSideGapCount%2 == 0);
            
            //生成竖线左右双侧豁口距离 大于等于4，且在不超过可生成的最大距离范围内
            doubleSideGapDistance = Random.Range(4, ((height - 4) / doubleSideGapCount) - 2 + 1);
            //根据竖线数量与竖线距离，反推竖线宽度
            doubleSideGapWidth = ((height - 4) / doubleSideGapCount) - doubleSideGapDistance;
            //生成竖线左右双侧豁口深度
            doubleSideGapDepth = Mathf.RoundToInt(Random.Range((width * 0.4f), (width * 0.7f) + 1));
            
            //生成竖线的起始长度
            doubleSideStartingLength = Mathf.RoundToInt(doubleSideGapDistance + (height - (doubleSideGapCount * doubleSideGapWidth) - doubleSideGapDistance * (doubleSideGapCount + 1)) / 2.0f);
            
            //如果左右对称
            if (isSymmetry)
            {
                //生成左侧豁口
                for (int i = 0; i < doubleSideGapCount; i++)
                {
                    //保证竖线数量只有1个时，不会在中间处生成豁口
                    if (i == doubleSideGapCount / 2)
                    {
                        // The middle slot never gets a notch. Reaching it flips isInvert for the
                        // rest of the loop, which shifts the parity rule by one.
                        isInvert = true;
                    }
                    else
                    {
                        // Slot offsets use the same centred layout as the symmetric variant, with
                        // doubleSideStartingLength rounded.
                        int startingPointOfGap = doubleSideStartingLength + i * doubleSideGapWidth + i * doubleSideGapDistance;
                        // Before the middle slot, even slots go left and odd slots go right; after
                        // it, odd slots go left and even slots go right. Count 5 gives left,
                        // right, none, left, right, and count 3 gives left, none, right. Each slot
                        // is cut on exactly one side.
                        if((!isInvert && i % 2 == 0) || (isInvert && i % 2 != 0))
                        {
                            // A left notch covers depth columns from x = 0 inward and is cleared
                            // and outlined like the symmetric walled notches.
                            for (int x = 0; x < doubleSideGapDepth; x++)
                            {
                                for (int y = startingPointOfGap; y < startingPointOfGap + doubleSideGapWidth; y++)
                                {
                                    //删除原本的瓦片
                                    if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    else if (bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    
                                    //开始描边
                                    if (x == doubleSideGapDepth - 1 || y == startingPointOfGap || y == startingPointOfGap + doubleSideGapWidth - 1)
                                    {
                                        //删除原本的瓦片
                                        if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                        }
                                        
                                        // Wall is added only where missing, which restores the
                                        // border at x = 0 on the notch's end rows.
                                        if (!bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                                        }
                                    }
                                } 
                            }
                        }
                        else
                        {
                            // The right notch is walked from the border x = width - 1 downward,
                            // stopping above width - 1 - depth. It covers the same columns, width
                            // - depth to width - 1, as an ascending loop would, only in reverse
                            // order.
                            for (int x = width - 1; x > width - 1 - doubleSideGapDepth; x--)
                            {
                                for (int y = startingPointOfGap; y < startingPointOfGap + doubleSideGapWidth; y++)
                                {
                                    //删除原本的瓦片
                                    if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    else if (bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        // The first-match clearing empties these cells, including
                                        // the border column x = width - 1, before the outline
                                        // redraws the notch edges.
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    
                                    //开始描边
                                    if (x == width - doubleSideGapDepth || y == startingPointOfGap || y == startingPointOfGap + doubleSideGapWidth - 1)
                                    {
                                        //删除原本的瓦片
                                        if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            // The inner end is x = width - depth, the last column
                                            // this descending loop reaches.
                                            groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                        }
                                    
                                        if (!bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                                        }
                                        }
                                } 
                            }
                        }
                    }
                }
            }
            //如果左右不对称
            else
            {
                //生成左侧豁口
                for (int i = 0; i < doubleSideGapCount; i++)
                {
                    //保证竖线数量只有1个时，不会在中间处生成豁口
                    if (i == doubleSideGapCount / 2)
                    {
                        // This branch applies the same single flip at the middle slot, so the
                        // sides alternate exactly as in the walled style.
                        isInvert = true;
                    }
                    else
                    {
                        int startingPointOfGap = doubleSideStartingLength + i * doubleSideGapWidth + i * doubleSideGapDistance;
                        // Same parity rule as the walled style, so the painted patches land on the
                        // same sides and slots a walled notch would.
                        if((!isInvert && i % 2 == 0) || (isInvert && i % 2 != 0))
                        {
                            for (int x = 0; x < doubleSideGapDepth; x++)
                            {
                                for (int y = startingPointOfGap; y < startingPointOfGap + doubleSideGapWidth; y++)
                                {
                                    // Column 0 stays wall, so depth counts from the border and
                                    // depth - 1 columns receive the terrain tile.
                                    if (x == 0)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        //删除原本的瓦片
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                        // Floor and wall are both cleared before painting, while
                                        // the rows around the patch keep their floor.
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    
                                        if (isFill)
                                        {
                                            holesTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), holesTilebase[CurrentScene]);
                                        }
                                        else
                                        {
                                            specialTerrainTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundDecorationTilebase[CurrentScene]);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Descending from the right border: the first iteration is x = width -
                            // 1, which the check below skips to keep the outer wall intact.
                            for (int x = width - 1; x > width - 1 - doubleSideGapDepth; x--)
                            {
                                for (int y = startingPointOfGap; y < startingPointOfGap + doubleSideGapWidth; y++)
                                {
                                    if (x == width - 1)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        //删除原本的瓦片
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                        // Cells from width - depth to width - 2 are emptied and
                                        // repainted, mirroring the depth - 1 columns painted on
                                        // the left.
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    
                                        if (isFill)
                                        {
                                            holesTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), holesTilebase[CurrentScene]);
                                        }
                                        else
                                        {
                                            // No outline is drawn, so a patch only changes tiles
                                            // inside its slot rows.
                                            specialTerrainTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundDecorationTilebase[CurrentScene]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        //高大于宽
        else
        {
            //上下豁口必须成对，所以是奇数个
            do
            {
                // Tall rooms repeat the scheme along x. The count runs from 3 to (width - 4) / 6
                // and is kept odd, and depth is 40% to 70% of height, e.g. 12 to 22 rows for
                // height 30, so top and bottom notches overlap in y.
                doubleSideGapCount = Random.Range(3, (width - 4)/(6) + 1);
            } while (doubleSideGapCount%2 == 0);
            
            //生成横线上下双侧豁口距离 大于等于4，且在不超过可生成的最大距离范围内
            doubleSideGapDistance = Random.Range(4, ((width - 4) / doubleSideGapCount) - 2 + 1);
            //根据横线数量与横线距离，反推横线宽度
            doubleSideGapWidth = ((width - 4) / doubleSideGapCount) - doubleSideGapDistance;
            //生成横线上下双侧豁口深度
            doubleSideGapDepth = Mathf.RoundToInt(Random.Range((height * 0.4f), (height * 0.7f) + 1));
            
            //生成横线的起始长度
            doubleSideStartingLength = Mathf.RoundToInt(doubleSideGapDistance + (width - (doubleSideGapCount * doubleSideGapWidth) - doubleSideGapDistance * (doubleSideGapCount + 1)) / 2.0f);
            
            //如果上下对称
            if (isSymmetry)
            { 
                //生成上侧豁口
                for (int i = 0; i < doubleSideGapCount; i++)
                {
                    //保证横线数量只有1个时，不会在中间处生成豁口
                    if (i == doubleSideGapCount / 2)
                    {
                        // The middle slot is skipped and flips isInvert, so the later slots swap
                        // which parity goes to the top.
                        isInvert = true;
                    }
                    else
                    {
                        // Column offset of the slot. Unlike the single-sided tall case, this start
                        // is rounded, not floored.
                        int startingPointOfGap = doubleSideStartingLength + i * doubleSideGapWidth + i * doubleSideGapDistance;
                        // Slots that pass this test are cut from y = 0 inward, and the rest from y
                        // = height - 1 inward.
                        if((!isInvert && i % 2 == 0) || (isInvert && i % 2 != 0))
                        {
                            // A top notch spans the slot's columns and rows 0 to depth - 1, then
                            // gets a wall outline on both side columns and on row depth - 1.
                            for (int x = startingPointOfGap; x < startingPointOfGap + doubleSideGapWidth; x++)
                            {
                                for (int y = 0; y < doubleSideGapDepth; y++)
                                {
                                    //删除原本的瓦片
                                    if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    else if (bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    
                                    //开始描边
                                    if (x == startingPointOfGap || x == startingPointOfGap + doubleSideGapWidth - 1 || y == doubleSideGapDepth - 1)
                                    {
                                        //删除原本的瓦片
                                        if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                        }
                                        
                                        // Adding wall only where missing brings back the border
                                        // row y = 0 in the notch's side columns.
                                        if (!bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                                        }
                                    }
                                } 
                            }
                        }
                        else
                        {
                            // The bottom notch uses the same columns as a top notch would, but
                            // sits at the opposite wall.
                            for (int x = startingPointOfGap; x < startingPointOfGap + doubleSideGapWidth; x++)
                            {
                                // Rows run from height - 1 down to height - depth, the same set as
                                // an ascending loop, in reverse.
                                for (int y = height - 1; y > height - 1 - doubleSideGapDepth; y--)
                                {
                                    //删除原本的瓦片
                                    if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    else if (bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                    {
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    }
                                    
                                    //开始描边
                                    if (x == startingPointOfGap || x == startingPointOfGap + doubleSideGapWidth - 1 || y == height - doubleSideGapDepth)
                                    {
                                        //删除原本的瓦片
                                        if (groundTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                        }
                                        
                                        if (!bottomWallTilemap.GetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0)))
                                        {
                                            // This also restores the border wall at y = height - 1
                                            // in the side columns.
                                            bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), bottomWallTilebase[CurrentScene]);
                                        }
                                    }
                                } 
                            }
                        }
                    }
                }
            }
            //如果上下不对称
            else
            {
                //生成上侧豁口
                for (int i = 0; i < doubleSideGapCount; i++)
                {
                    //保证横线数量只有1个时，不会在中间处生成豁口
                    if (i == doubleSideGapCount / 2)
                    {
                        // The same single flip at the middle slot keeps the painted patches
                        // alternating exactly like the walled notches.
                        isInvert = true;
                    }
                    else
                    {
                        // Column offsets match the walled branch, so switching style does not move
                        // any notch.
                        int startingPointOfGap = doubleSideStartingLength + i * doubleSideGapWidth + i * doubleSideGapDistance;
                        if((!isInvert && i % 2 == 0) || (isInvert && i % 2 != 0))
                        {
                            for (int x = startingPointOfGap; x < startingPointOfGap + doubleSideGapWidth; x++)
                            {
                                for (int y = 0; y < doubleSideGapDepth; y++)
                                {
                                    // Row 0 is the border wall and is skipped, leaving rows 1 to
                                    // depth - 1 for the terrain tile.
                                    if (y == 0)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        //删除原本的瓦片
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                        // Both layers are cleared so that only the painted tile
                                        // remains in each notch cell.
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    
                                        if (isFill)
                                        {
                                            holesTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), holesTilebase[CurrentScene]);
                                        }
                                        else
                                        {
                                            specialTerrainTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundDecorationTilebase[CurrentScene]);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A bottom patch spans the slot's columns and is walked downward from
                            // the border row.
                            for (int x = startingPointOfGap; x < startingPointOfGap + doubleSideGapWidth; x++)
                            {
                                for (int y = height - 1; y > height - 1 - doubleSideGapDepth; y--)
                                {
                                    // Row height - 1 stays wall, so painting covers rows height -
                                    // depth to height - 2.
                                    if (y == height - 1)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        //删除原本的瓦片
                                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                        // The floor is removed only inside the patch, and the
                                        // surrounding cells keep the tiles from the room fill.
                                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                                    
                                        if (isFill)
                                        {
                                            holesTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), holesTilebase[CurrentScene]);
                                        }
                                        else
                                        {
                                            // After the last slot, the drawn count, distance,
                                            // width, depth and start remain in the doubleSide
                                            // fields once the method returns.
                                            specialTerrainTilemap.SetTile(new Vector3Int(x+startPointOffset.x, y+startPointOffset.y, 0), groundDecorationTilebase[CurrentScene]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

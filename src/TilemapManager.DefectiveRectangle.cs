/*
 * Builds one randomly varied room on the ground and bottom-wall tilemaps: a width by height
 * rectangle anchored at startPointOffset, with a wall ring around a floor interior. It then cuts a
 * rectangular notch out of each corner and rings each notch's inner edges with wall, so the
 * outline steps inward and stays closed. The notch size is a random 0.2 to 0.3 share of each room
 * side, stored in fields so it stays set after the method returns. Last, one of six random
 * interior layouts replaces floor cells with wall, hole or decoration tiles; one of them can also
 * put floor back. Every step edits the shared tilemaps in place, so each later step sees what
 * earlier ones left, and several of them use the presence of a ground tile to decide which cells
 * to touch.
 */
using DG.Tweening;
using MoreMountains.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

public partial class TilemapManager : MMSingleton<TilemapManager>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent> {
    /// <summary>
    /// Reads width, height, startPointOffset and CurrentScene from fields, and covers cells from
    /// startPointOffset up to startPointOffset plus (width-1, height-1). Nothing is cleared first,
    /// so tiles already inside that area on other layers stay unless a later step overwrites them.
    /// </summary>
    public void GenerateDefectiveRectangle() {

            isEmptyRoom = false;

        #region 设置墙和地形
        // The base pass gives each cell of the rectangle either a wall or a floor tile. Width 20
        // and height 16 give 2*20+2*16-4 = 68 wall cells and 18*14 = 252 floor cells.
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                // A cell is border when it lies in the first or last column or row.
                if (i == 0 || j == 0 || i == width - 1 || j == height - 1) {
                    bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        bottomWallTilebase[CurrentScene]);
                }
                else {
                    // Interior cells use entry 0 of the current scene's ground list, so that list
                    // needs at least one tile.
                    groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        groundTilebaseList[CurrentScene][0]);
                }
            }
        }
        #endregion
        #region 设置凸起和空洞及特殊地形
        //是否是完整墙
        bool isCompleteWall = UnityEngine.Random.Range(0, 100) <= 70;
        //是否是空洞地面
        bool isHoleFloor = false;

        //凸起类型
        int middle_Type = UnityEngine.Random.Range(1, 7);
        //缺损地板深度比例
        defectiveAspectRatio = UnityEngine.Random.Range(0.2f, 0.3f);
        //缺损高
        defectiveHeight = Mathf.RoundToInt(height * defectiveAspectRatio);
        //缺损宽
        defectiveWidth = Mathf.RoundToInt(width * defectiveAspectRatio);
        #region 四角边
        // Bottom-left notch, columns 0..defectiveWidth-1 and rows 0..defectiveHeight-1. Width 20,
        // height 16 and ratio 0.25 give defectiveWidth 5 and defectiveHeight 4, so the notch
        // covers columns 0..4 and rows 0..3. Its cells are emptied, then inner column 4 and inner
        // row 3 are refilled with wall.
        for (int i = 0; i < defectiveWidth; i++)
        {
            for (int j = 0; j < defectiveHeight; j++)
            {
                //如果是地板就置空
                if (groundTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                {
                    // Removes the floor tile or, failing that, the wall tile, so a cell filled by
                    // the base pass ends up empty on both layers.
                    groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        null);
                }
                else if (bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))//如果是墙就置空
                {
                    bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        null);
                }
                //如果是外圈
                if (i == defectiveWidth - 1 || j == defectiveHeight - 1)
                {
                    // Cells on the notch's inner column or row become wall. In the example this is
                    // column 4 over rows 0..3 and row 3 over columns 0..4, an L that meets the
                    // untouched bottom border at column 5 and the left border at row 4.
                    if (groundTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                    {
                        groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                           null);
                    }
                    // The wall is set only where none is present, so an existing wall tile is not
                    // written again.
                    if (!bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                    {
                        bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                            bottomWallTilebase[CurrentScene]);
                    }
                }
            }
        }
        // Top-left notch: j counts down from the top row, so with height 16 and defectiveHeight 4
        // the loop covers rows 15..12.
        for (int i = 0; i < defectiveWidth; i++)
        {
            for (int j = height - 1; j > height - 1 - defectiveHeight; j--)
            {
                //如果是地板就置空
                if (groundTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                {
                    groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        null);
                }
                else if (bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))//如果是墙就置空
                {
                    bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        null);
                }
                // The inner edges are column defectiveWidth-1 and the lowest notch row,
                // height-defectiveHeight (12 in the example), which flips the bottom-left case
                // vertically.
                if (i == defectiveWidth - 1 || j == height- defectiveHeight)
                {
                    if (groundTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                    {
                        groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                           null);
                    }
                    if (!bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                    {
                        bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                            bottomWallTilebase[CurrentScene]);
                    }
                }
            }
        }
        // Top-right notch: both indices count down, so width 20 and defectiveWidth 5 give columns
        // 19..15 over the same top rows.
        for (int i = width - 1; i >width - 1 - defectiveWidth; i--)
        {
            for (int j = height - 1; j > height - 1 - defectiveHeight; j--)
            {
                //如果是地板就置空
                if (groundTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                {
                    groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        null);
                }
                else if (bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))//如果是墙就置空
                {
                    bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        null);
                }
                // The inner edges are the leftmost notch column, width-defectiveWidth (15 here),
                // and the lowest notch row.
                if (i == width - defectiveWidth || j == height - defectiveHeight)
                {
                    if (groundTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                    {
                        groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                           null);
                    }
                    if (!bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                    {
                        bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                            bottomWallTilebase[CurrentScene]);
                    }
                }
            }
        }
        // Bottom-right notch: columns count down from the right wall while rows count up from the
        // bottom, so the example covers columns 19..15 and rows 0..3.
        for (int i = width-1; i > width-1-defectiveWidth; i--)
        {
            for (int j = 0; j < defectiveHeight; j++)
            {
                //如果是地板就置空
                if (groundTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                {
                    groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        null);
                }
                else if (bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))//如果是墙就置空
                {
                    bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        null);
                }
                // Its inner L is column width-defectiveWidth plus the top notch row,
                // defectiveHeight-1.
                if (i == width-defectiveWidth || j == defectiveHeight - 1)
                {
                    if (groundTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                    {
                        groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                           null);
                    }
                    if (!bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0))) 
                    {
                        bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                            bottomWallTilebase[CurrentScene]);
                    }
                }
            }
        }
        #endregion
        // The layout is 1..6 with equal odds, since Random.Range on ints leaves out the upper
        // bound. Each layout clears the floor tile of an affected cell. It then puts wall there
        // when isCompleteWall held (the 0..70 roll, 71 of 100 outcomes), or otherwise a holes or
        // special-terrain tile, chosen by isHoleFloor.
        switch (middle_Type) {
            // One solid block, 2..6 cells on each side, at the room centre.
            case 1:
                //平整的凸起
                int h = UnityEngine.Random.Range(2, 7);
                // Random.Range(2, 7) gives 2..6. w is the horizontal extent and h the vertical
                // one, as the x and y lines below show.
                int w = UnityEngine.Random.Range(2, 7);
                // This centres the block on the room. For example, width 20 and w 5 give x =
                // offset + 10 - 2, covering columns 8..12. With odd room sizes and even block
                // sizes the block sits one cell off true centre.
                int x = startPointOffset.x + width / 2 - w / 2;
                int y = startPointOffset.y + height / 2 - h / 2;
                for (int i = x; i < x + w; i++)
                {
                    for (int j = y; j < y + h; j++)
                    {
                        // The floor tile is removed before the new tile is written, so the cell
                        // does not keep floor under the wall or decoration placed next.
                        groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                        if (isCompleteWall)
                        {
                            bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                        }
                        else
                        {
                            if (isHoleFloor)
                            {
                                holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                            }
                            else
                            {
                                specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                            }
                        }

                    }
                }
                break;
            // A row of n vertical bars (2 or 3), each w columns wide (2 or 3) and h rows tall
            // (2..6), spaced evenly across the room width.
            case 2:
                //1*n的间隔
                 h = UnityEngine.Random.Range(2, 7);
                w = UnityEngine.Random.Range(2, 4);
                int n = UnityEngine.Random.Range(2, 4);
                // columnGap is the gap between bars, found by spreading the leftover width over n+1
                // slots. For example, width 20, w 3 and n 3 give columnGap = (20-9)/4 = 2.
                int columnGap = (width - w * n) / (n + 1);
                // leftMargin is the left margin that centres the bars plus their inner gaps. With the
                // numbers above, leftMargin = (20-9-4)/2 = 3, so the bars cover columns 3..5, 8..10 and
                // 13..15.
                int leftMargin = (width - w * n - columnGap * (n - 1)) / 2;
                // x is the left edge of the first bar in tilemap coordinates. y centres the bars
                // vertically as in case 1.
                x = startPointOffset.x + leftMargin;
                y = startPointOffset.y + height / 2 - h / 2;
 
                int offset = 0; // 记录偏移后的行数
                int direction = 0; // 记录偏移方向
                // Half the time the bars are staggered by 1 or 2 rows. Otherwise offset and
                // direction stay 0 and every bar sits on the same rows.
                if (UnityEngine.Random.Range(0, 100) < 50) { // 50% 的概率会上下偏移
                    offset = UnityEngine.Random.Range(1, 3);
                    direction = (UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1; // 随机选择上下方向
                }
                // direction flips sign before each bar, so the bars take turns moving down and up.
                // If the roll gave direction 1 and offset 2, bar 0 moves down 2 rows, bar 1 up 2
                // and bar 2 down 2. With direction 0 the flip leaves it at 0.
                for (int i = 0; i < n; i++) {
                    direction *= -1;
                    // Bar i starts at x + i*(w + columnGap). j is the column and k is the row here.
                    for (int j = x + w * i + columnGap * i; j < x+w * i + columnGap * i + w; j++) {
                        for (int k = y; k < y + h; k++) {
                            // Only the row is shifted, so the stagger never changes which columns
                            // a bar covers.
                            groundTilemap.SetTile(new Vector3Int(j, k+offset*direction, 0), null);
                            if (isCompleteWall) {
                                bottomWallTilemap.SetTile(new Vector3Int(j, k + offset * direction, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else { 
                                if(isHoleFloor)
                                    holesTilemap.SetTile(new Vector3Int(j, k + offset * direction, 0), holesTilebase[CurrentScene]);
                                else
                                specialTerrainTilemap.SetTile(new Vector3Int(j, k + offset * direction, 0), groundDecorationTilebase[CurrentScene]);
                            }
                        }
                    }
                }
                break;
            // A column of n horizontal bars, case 2 turned on its side: each bar is h rows thick
            // (2 or 3) and w columns long (2..6), spaced evenly up the room height.
            case 3:
                //n*1的横向间隔
                h = UnityEngine.Random.Range(2, 4);
                w = UnityEngine.Random.Range(2, 7);
                n = UnityEngine.Random.Range(2, 4);
                // For example, height 16, h 2 and n 3 give rowGap = (16-6)/4 = 2 and bottomMargin = (16-6-4)/2 =
                // 3, so the bars cover rows 3..4, 7..8 and 11..12.
                int rowGap = (height - h * n) / (n + 1);
                int bottomMargin = (height - h * n - rowGap * (n - 1)) / 2;
                // x centres the bars horizontally. y places the first bar bottomMargin rows above
                // the room's bottom edge.
                x = startPointOffset.x + width/2-w/2;
                y = startPointOffset.y+bottomMargin;

                offset = 0; // 记录偏移后的列数
                direction = 0; // 记录偏移方向
                if (UnityEngine.Random.Range(0, 100) < 100) { // 总是左右偏移
                    // The shift is 1 or 2 columns, with a random starting sign.
                    offset = UnityEngine.Random.Range(1, 3);
                    direction = (UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1; // 随机选择左右方向
                }
                for (int i = 0;i<n; i++)
                {
                    // As in case 2, the sign flips for each bar, so bars move left and right in
                    // turn. Only the column is shifted.
                    direction *= -1;
                    for (int j = x; j < x+w; j++)
                    {
                        // Bar i starts h+rowGap rows above bar i-1.
                        for (int k = y + h * i + rowGap * i; k < y + h * i + rowGap * i + h; k++)
                        {
                            groundTilemap.SetTile(new Vector3Int(j+offset*direction, k, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int( j +offset*direction, k, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                    holesTilemap.SetTile(new Vector3Int(j + offset * direction, k, 0), holesTilebase[CurrentScene]);
                                else
                                    specialTerrainTilemap.SetTile(new Vector3Int(j + offset * direction, k, 0), groundDecorationTilebase[CurrentScene]);
                            }
                        }
                    }
                }
                break;
            // Square patches centred on the inner corners of chosen notches. The side is 3 with
            // odds 1/2, otherwise 5 or 7 with 1/4 each.
            case 4:
                //缺陷周围区域的额外地面

                //最小为3*3
                h = UnityEngine.Random.Range(0, 2) == 0 ? 3 : UnityEngine.Random.Range(0, 2) == 0 ? 5 : 7;
                w = h;
                //生成方位集合 只存储缺损方位
                List<int> directions = new List<int>();
                //额外生成方式
                int generateMode = UnityEngine.Random.Range(1, 4);
                // Corner codes used below: 0 is the bottom-left notch, 1 top-left, 2 bottom-right
                // and 3 top-right. The mode (1..3) picks one of four pairs, one of two pairs, or
                // all four corners.
                switch (generateMode)
                {
                    // Each pair has a 25% chance: the two left corners, top-left with
                    // bottom-right, the two right corners, or top-right with bottom-left.
                    case 1://生成相邻两角地面
                        int roll = UnityEngine.Random.Range(0, 100);
                        if (roll<25)
                        {
                            directions.Add(0);
                            directions.Add(1);
                        }
                        else if(roll < 50)
                        {
                            directions.Add(1);
                            directions.Add(2);
                        }
                        else if (roll < 75)
                        {
                            directions.Add(2);
                            directions.Add(3);
                        }
                        else
                        {
                            directions.Add(3);
                            directions.Add(0);
                        }
                        break;
                    // This picks the two bottom corners or the two top corners, with even odds.
                    case 2://生成对角地面
                        if (UnityEngine.Random.Range(0, 100) < 50)
                        {
                            directions.Add(0);
                            directions.Add(2);
                        }
                        else
                        {
                            directions.Add(1);
                            directions.Add(3);

                        }
                        break;
                    // All four corners get a patch.
                    case 3://生成四角地面
                        directions.Add(0);
                        directions.Add(1);
                        directions.Add(2);
                        directions.Add(3);
                        break;
                }
                //根据方位集合 生成额外地面
                //生成左下
                if (directions.Contains(0))
                {
                    //左下角开始
                    x = startPointOffset.x + defectiveWidth - w/2-1;
                    // With x, this centres the patch on (defectiveWidth-1, defectiveHeight-1),
                    // where the notch's two inner walls meet. With defectiveWidth 5,
                    // defectiveHeight 4 and side 3, the patch covers columns 3..5 and rows 2..4.
                    y = startPointOffset.y + defectiveHeight- h/2-1;
                    for (int i = x; i < x + w; i++)
                    {
                        for (int j = y; j < y + h; j++)
                        {
                            // Only cells that still hold floor are converted, so the parts over
                            // the emptied notch and its wall are left alone. For the patch above,
                            // only cells in column 5 or row 4 qualify: five cells.
                            if (groundTilemap.GetTile(new Vector3Int(i, j, 0)))
                            {
                                groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                                if (isCompleteWall)
                                {
                                    bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                                }
                                else
                                {
                                    if (isHoleFloor)
                                    {
                                        holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                    }
                                    else
                                    {
                                        specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }
                    }
                }
                //生成左上
                if (directions.Contains(1))
                {
                    //左下角开始
                    x = startPointOffset.x + defectiveWidth - w / 2-1;
                    // Centred on (defectiveWidth-1, height-defectiveHeight), the top-left notch's
                    // inner corner. The -1 and +1 cancel, leaving height-defectiveHeight-h/2.
                    y = startPointOffset.y + height-1- defectiveHeight - h / 2+1;
                    for (int i = x; i < x + w; i++)
                    {
                        for (int j = y; j < y + h; j++)
                        {
                            if (groundTilemap.GetTile(new Vector3Int(i, j, 0)))
                            {
                                groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                                if (isCompleteWall)
                                {
                                    bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                                }
                                else
                                {
                                    if (isHoleFloor)
                                    {
                                        holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                    }
                                    else
                                    {
                                        specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }
                    }
                }
                //生成右下
                if (directions.Contains(2))
                {
                    //左下角开始
                    x = startPointOffset.x + width-1-defectiveWidth - w / 2+1;
                    // Centred on column width-defectiveWidth, the inner column of the right-hand
                    // notches, at the bottom notch's inner row, defectiveHeight-1.
                    y = startPointOffset.y + defectiveHeight- h / 2-1;
                    for (int i = x; i < x + w; i++)
                    {
                        for (int j = y; j < y + h; j++)
                        {
                            if (groundTilemap.GetTile(new Vector3Int(i, j, 0)))
                            {
                                groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                                if (isCompleteWall)
                                {
                                    bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                                }
                                else
                                {
                                    if (isHoleFloor)
                                    {
                                        holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                    }
                                    else
                                    {
                                        specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }
                    }
                }
                //生成右上
                if (directions.Contains(3))
                {
                    //左下角开始
                    x = startPointOffset.x + width-1 - defectiveWidth - w / 2+1;
                    // Centred on (width-defectiveWidth, height-defectiveHeight), the top-right
                    // notch's inner corner. Width 20, defectiveWidth 5 and side 3 give x offset
                    // 14, so columns 14..16 around column 15.
                    y = startPointOffset.y + height-1-defectiveHeight- h / 2 + 1;
                    for (int i = x; i < x + w; i++)
                    {
                        for (int j = y; j < y + h; j++)
                        {
                            if (groundTilemap.GetTile(new Vector3Int(i, j, 0)))
                            {
                                groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                                if (isCompleteWall)
                                {
                                    bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                                }
                                else
                                {
                                    if (isHoleFloor)
                                    {
                                        holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                    }
                                    else
                                    {
                                        specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            // A cross through the room centre. The arm length h is 8..12, and the thickness w is 1
            // (half the time), 3 or 5.
            case 5:
                //十字
                w= UnityEngine.Random.Range(0, 2) == 0 ? 1 : UnityEngine.Random.Range(0, 2) == 0 ? 3 : 5;
                h = UnityEngine.Random.Range(8, 13);
                //横向
                x = startPointOffset.x + (width - h)/2;
                // Horizontal arm: h columns by w rows, centred by halving the spare space. Width
                // 20, height 16, h 10 and w 3 give columns 5..14 and rows 6..8.
                y = startPointOffset.y + (height - w)/2;
                for (int i = x; i < x + h; i++)
                {
                    for (int j = y; j < y + w; j++)
                    {
                        groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                        if (isCompleteWall)
                        {
                            bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                        }
                        else
                        {
                            if (isHoleFloor)
                            {
                                holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                            }
                            else
                            {
                                specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                            }
                        }
                    }
                }
                //纵向 使用交换
                (w, h) = (h, w);
                // After the swap h holds the thickness and w the length, so the same formulas and
                // loops build the vertical arm. With the example numbers it covers columns 8..10
                // and rows 3..12.
                x = startPointOffset.x + (width - h) / 2;
                y = startPointOffset.y + (height - w) / 2;
                for (int i = x; i < x + h; i++)
                {
                    for (int j = y; j < y + w; j++)
                    {
                        groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                        if (isCompleteWall)
                        {
                            bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                        }
                        else
                        {
                            if (isHoleFloor)
                            {
                                holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                            }
                            else
                            {
                                specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                            }
                        }
                    }
                }
                //生成多一个地面
                //50%概率
                if (UnityEngine.Random.Range(0,100)<50)
                {
                    // Half the time a 5 by 5 square at the centre is turned back into floor,
                    // opening the middle of the cross. In the example it covers columns 7..11 and
                    // rows 5..9.
                    x = startPointOffset.x + (width - 5) / 2;
                    y = startPointOffset.y + (height - 5) / 2;
                    for (int i = x; i < x + 5; i++)
                    {
                        for (int j = y; j < y + 5; j++)
                        {
                            // Cells that already have floor are skipped, so only cells without
                            // floor in the square, such as the ones the cross converted, are
                            // restored.
                            if (groundTilemap.GetTile(new Vector3Int(i, j, 0)))
                            {
                               continue;
                               
                            }
                            else
                            {
                                groundTilemap.SetTile(new Vector3Int(i, j, 0), groundTilebaseList[CurrentScene][0]);
                                // The cross may have left wall, hole or decoration here depending
                                // on the earlier rolls, so restoring floor clears all three of
                                // those layers.
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), null);
                                holesTilemap.SetTile(new Vector3Int(i, j, 0), null);
                                specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), null);

                            }

                        }
                    }
                }
                break;
            // Strips of thickness h (1..3), one beside each notch and each touching that notch's
            // inner wall. The two 50% branches put the strips on opposite sides, so the four
            // strips turn one way around the room or the other.
            case 6:
                //横向间隔
                h = UnityEngine.Random.Range(1, 4);
                w = h;
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    // Bottom-left notch, strip to its right: columns
                    // defectiveWidth..defectiveWidth+h-1 and rows 1..defectiveHeight-1, from just
                    // above the bottom wall up to the notch's inner row. With defectiveWidth 5,
                    // defectiveHeight 4 and h 2 this is columns 5..6 and rows 1..3.
                    x = startPointOffset.x + defectiveWidth;
                    y = startPointOffset.y + 1;
                    for (int i = x; i < x + w; i++)
                    {
                        for (int j = y; j < y + defectiveHeight - 1; j++)
                        {
                            // Unlike case 4, these writes do not check for floor first, so a strip
                            // overwrites whatever it covers.
                            groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                {
                                    holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                }
                                else
                                {
                                    specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                }
                            }
                        }
                    }
                    // Top-left notch, strip below it: columns 1..defectiveWidth-1 and the h rows
                    // just under row height-defectiveHeight. Height 16 gives columns 1..4 and rows
                    // 10..11.
                    x= startPointOffset.x + 1;
                    y = startPointOffset.y + height- defectiveHeight-h;
                    for (int i = x; i < x + defectiveWidth - 1; i++)
                    {
                        for (int j = y; j < y + h; j++)
                        {
                            groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                {
                                    holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                }
                                else
                                {
                                    specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                }
                            }
                        }
                    }
                    // Bottom-right notch, strip above it: columns width-defectiveWidth..width-2
                    // and rows defectiveHeight..defectiveHeight+h-1. Width 20 gives columns 15..18
                    // and rows 4..5.
                    x = startPointOffset.x + width- defectiveWidth;
                    y = startPointOffset.y + defectiveHeight;
                    for (int i = x; i < x + defectiveWidth - 1; i++)
                    {
                        for (int j = y; j < y + h; j++)
                        {
                            groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                {
                                    holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                }
                                else
                                {
                                    specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                }
                            }
                        }
                    }
                    // Top-right notch, strip to its left: h columns ending at
                    // width-defectiveWidth-1, over rows height-defectiveHeight..height-2. Here
                    // that is columns 13..14 and rows 12..14.
                    x = startPointOffset.x + width- defectiveWidth-h;
                    y = startPointOffset.y + height- defectiveHeight;
                    for (int i = x; i < x + h; i++)
                    {
                        for (int j = y; j < y + defectiveHeight - 1; j++)
                        {
                            groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                {
                                    holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                }
                                else
                                {
                                    specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Mirror layout. Bottom-left notch, strip above it: columns
                    // 1..defectiveWidth-1 and rows defectiveHeight..defectiveHeight+h-1, so
                    // columns 1..4 and rows 4..5 in the example.
                    x = startPointOffset.x + 1;
                    y = startPointOffset.y + defectiveHeight;
                    for (int i = x; i < x + defectiveWidth-1; i++)
                    {
                        for (int j = y; j < y + h; j++)
                        {
                            groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                {
                                    holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                }
                                else
                                {
                                    specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                }
                            }
                        }
                    }
                    // Bottom-right notch, strip to its left: columns
                    // width-defectiveWidth-h..width-defectiveWidth-1 and rows
                    // 1..defectiveHeight-1, so columns 13..14 and rows 1..3.
                    x = startPointOffset.x + width - defectiveWidth-h;
                    y = startPointOffset.y + 1;
                    for (int i = x; i <x + h; i++)
                    {
                        for (int j = y; j < y + defectiveHeight-1; j++)
                        {
                            groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                {
                                    holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                }
                                else
                                {
                                    specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                }
                            }
                        }
                    }
                    // Top-left notch, strip to its right: columns
                    // defectiveWidth..defectiveWidth+h-1 and rows
                    // height-defectiveHeight..height-2, so columns 5..6 and rows 12..14.
                    x = startPointOffset.x + defectiveWidth;
                    y = startPointOffset.y + height - defectiveHeight;
                    for (int i = x; i <x + h; i++)
                    {
                        for (int j = y; j < y + defectiveHeight-1; j++)
                        {
                            groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                {
                                    holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                }
                                else
                                {
                                    specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                }
                            }
                        }
                    }
                    // Top-right notch, strip below it: columns width-defectiveWidth..width-2 and
                    // the h rows under row height-defectiveHeight, so columns 15..18 and rows
                    // 10..11.
                    x = startPointOffset.x + width - defectiveWidth;
                    y = startPointOffset.y + height - defectiveHeight-h;
                    for (int i = x; i < x +defectiveWidth-1; i++)
                    {
                        for (int j = y; j < y + h; j++)
                        {
                            groundTilemap.SetTile(new Vector3Int(i, j, 0), null);
                            if (isCompleteWall)
                            {
                                bottomWallTilemap.SetTile(new Vector3Int(i, j, 0), bottomWallTilebase[CurrentScene]);
                            }
                            else
                            {
                                if (isHoleFloor)
                                {
                                    holesTilemap.SetTile(new Vector3Int(i, j, 0), holesTilebase[CurrentScene]);
                                }
                                else
                                {
                                    specialTerrainTilemap.SetTile(new Vector3Int(i, j, 0), groundDecorationTilebase[CurrentScene]);
                                }
                            }
                        }
                    }
                }
                break;
        }
        #endregion
    }
}

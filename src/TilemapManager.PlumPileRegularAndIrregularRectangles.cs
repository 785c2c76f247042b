/*
 * Builds the tile layout of one room in one of three styles, painting ground, bottom wall, holes
 * and special terrain tilemaps at room-local coordinates shifted by startPointOffset. Each
 * generator marks the room as non-empty and lays a floor with a one-tile wall ring, or for the
 * regular style a ring around an inner square, then adds or carves obstacles using
 * UnityEngine.Random. The plum pile style lays a centred grid of hollow walled blocks and thins it
 * by a rolled pattern. The regular style may grow the room to the right and then upward by
 * repeating its own layout, writing the new size back into width and height. The irregular style
 * places two to four rectangles in separate cells of a three by three grid and cuts random floor
 * gaps in their edges. All three read and rewrite shared fields such as width, height, row and
 * column, and later passes use GetTile checks to keep what earlier passes drew.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using MoreMountains.Tools;

public partial class TilemapManager : MMSingleton<TilemapManager>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent>
{
    /// <summary>
    /// Draws a walled room, then a centred grid of row by column blocks, each cleared and outlined
    /// with wall, thinned by one of several rolled patterns; the grid sizes, spacing and start are
    /// left in the row, column and plumPile fields.
    /// </summary>
    public void GeneratePlumPileRectangle()
    {
        isEmptyRoom = false;

        // Every cell off the outer ring gets floor; cells where i or j is 0 or the last index get
        // wall.
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                if (i != 0 && j != 0 && i != width - 1 && j != height - 1)
                {
                    groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        groundTilebaseList[CurrentScene][0]);
                }
                else
                {
                    bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        bottomWallTilebase[CurrentScene]);
                }
            }
        }

        // The int overload of Random.Range excludes its max, so rows run from 1 to (height - 4) /
        // 5; height 24 gives 1 to 4. This bound keeps (height - 4) / row at 5 or more, so the gap
        // range below never ends below its start of 4.
        row = Random.Range(1, (height - 4) / 5 + 1); // 计算行数，确保梅桩之间至少有四格的间隔
        column = Random.Range(1, (width - 4) / 5 + 1); // 计算列数，确保梅桩之间至少有四格的间隔

        // Half the time the larger count is cut to the smaller one, giving a square grid, which
        // the diagonal patterns below require.
        if (Random.Range(0, 100) < 50) // 50%概率行列数相等
        {
            // Keeping the smaller count means each axis still meets its own spacing bound.
            if (row <= column)
            {
                column = row;
            }
            else
            {
                row = column;
            }
        }

        // The gap is drawn from 4 up to one less than the slot size (height - 4) / row, and the
        // block takes the rest of the slot, so a block is at least 1 cell tall. Example: height 24
        // and row 2 give slots of 10; a gap of 6 leaves blocks 4 tall.
        plumPileVerticalDistance = Random.Range(4, (height - 4) / row);
        // Columns follow the same rule using width.
        plumPileHorizontalDistance = Random.Range(4, (width - 4) / column);
        plumPileHeight = (height - 4) / row - plumPileVerticalDistance; // 计算每格子高度
        plumPileWidth = (width - 4) / column - plumPileHorizontalDistance; // 计算每格子宽度

        // Centres the grid: with height 24, two blocks of 4 and one gap of 6 fill 14 cells, so the
        // first block starts at (24 - 14) / 2 = 5, the second at 5 + 4 + 6 = 15, and 5 cells
        // remain above the top block.
        plumPileStartingHeight = (height - row * plumPileHeight - plumPileVerticalDistance * (row - 1)) / 2;
        plumPileStartingWidth = (width - column * plumPileWidth - plumPileHorizontalDistance * (column - 1)) / 2;

        // Pattern flags; each flag set below makes the pile loop skip some grid cells, and with
        // none set every block is drawn.
        bool deleteXY = false;
        bool deleteXeven = false;
        bool deleteXodd = false;
        bool deleteRow = false;
        bool deleteColumn = false;
        bool halfMoonShape1st = false;
        bool halfMoonShape2ed = false;
        bool quadrangle = false;
        bool crescent = false;

        // One roll in [0, 100) is compared against stacked thresholds, so each ratio field acts as
        // a percent share of the outcomes; rolls past the last threshold leave the grid full.
        float plumPileRatio = Random.Range(0f, 100f);

        // Square grids of 5 or more: the first band keeps only the two diagonals; the next band
        // keeps only cells whose column and row indices are both odd, or in the other choice both
        // even, because a row flag and a column flag are set together.
        if (row >= 5 && column >= 5 && row == column) // 行列个数都>=5时，可以删除对角线以外的梅桩
        {
            if (plumPileRatio <= deleteXYPlumPileRatio)
            {
                deleteXY = true;
            }
            else if (plumPileRatio <= deleteXYPlumPileRatio + deleteRowColumnRatio)
            {
                if (Random.Range(0, 2) == 0)
                {
                    halfMoonShape1st = true;
                    deleteXeven = true;
                }
                else
                {
                    halfMoonShape2ed = true;
                    deleteXodd = true;
                }
            }
        }
        else if (row >= 3)
        {
            // Reached when the grid is not a square of 5 or more but has at least 3 rows; the roll
            // may drop the first and last rows of blocks.
            if (plumPileRatio <= deletePlumPileRatio)
            {
                deleteRow = true;
            }
        }
        else if (column >= 3)
        {
            // With fewer than 3 rows but 3 or more columns, the two outer columns may go instead.
            if (plumPileRatio <= deletePlumPileRatio)
            {
                deleteColumn = true;
            }
        }
        else
        {
            // Grids of at most 2 by 2 use four equal bands of deletePlumPileRatio: skip alternate
            // rows, skip alternate columns, keep one checkerboard, or keep the opposite
            // checkerboard.
            if (plumPileRatio <= deletePlumPileRatio) // 准随机生成一行或两行梅桩(行列为1or2格)
            {
                if (Random.Range(0, 2) == 0)
                {
                    halfMoonShape1st = true;
                }
                else
                {
                    halfMoonShape2ed = true;
                }
            }
            else if (plumPileRatio <= deletePlumPileRatio + deletePlumPileRatio)
            {
                if (Random.Range(0, 2) == 0)
                {
                    deleteXeven = true;
                }
                else
                {
                    deleteXodd = true;
                }
            }
            else if (plumPileRatio <= deletePlumPileRatio + deletePlumPileRatio + deletePlumPileRatio)
            {
                quadrangle = true;
            }
            else if (plumPileRatio <= deletePlumPileRatio + deletePlumPileRatio + deletePlumPileRatio + deletePlumPileRatio)
            {
                crescent = true;
            }
        }

        // i is the column index and j the row index; column-level skips are tested before the row
        // loop so that whole columns drop at once.
        for (int i = 0; i < column; i++)
        {
            // deleteXeven drops column indices 0, 2, 4 and so on.
            if (deleteXeven && i % 2 == 0)
            {
                continue;
                // 将奇数的梅桩移除
            }

            // deleteXodd drops column indices 1, 3 and so on.
            if (deleteXodd && i % 2 != 0)
            {
                continue;
                // 将偶数的梅桩移除
            }

            // deleteColumn drops columns 0 and column - 1; deleteRow below does the same for rows.
            if (deleteColumn && (i == 0 || i == column - 1))
            {
                continue;
                // 将最边列梅桩移除
            }

            for (int j = 0; j < row; j++)
            {
                if (deleteRow && (j == 0 || j == row - 1))
                {
                    continue;
                    // 将最边行梅桩移除
                }

                // Only set when row equals column, so column stands for the row count here: in a 5
                // by 5 grid, (2,2) and (0,4) stay while (1,2) is skipped.
                if (deleteXY && i != j && j != column - 1 - i)
                {
                    continue;
                    // 将除了两条对角线上的梅桩移除
                }

                // Skips cells whose index sum is odd; in a 2 by 2 grid (0,0) and (1,1) remain.
                if (quadrangle && (i % 2 == 0 && j % 2 != 0 || i % 2 != 0 && j % 2 == 0))
                {
                    continue;
                    // 从左上角开始往右下角方向遍历，切角
                }

                // Skips cells whose index sum is even; in a 2 by 2 grid (0,1) and (1,0) remain.
                if (crescent && (i % 2 != 0 && j % 2 != 0 || i % 2 == 0 && j % 2 == 0))
                {
                    continue;
                    // 从左上角开始往右下角方向遍历，切角
                }

                // halfMoonShape1st drops even-index rows and halfMoonShape2ed drops odd-index
                // rows.
                if (halfMoonShape1st && j % 2 == 0)
                {
                    continue;
                }

                if (halfMoonShape2ed && j % 2 != 0)
                {
                    continue;
                }

                // Block origin in room coordinates: each step along x adds one block width and one
                // gap to the centred start, using the column index.
                int singlePlumPileStartingWidth =
                    plumPileStartingWidth + i * plumPileWidth +
                    i * plumPileHorizontalDistance; // 当前遍历到的梅桩的起始宽度
                // The same stepping on y, using the row index; block j = 1 in the height 24
                // example starts at 15.
                int singlePlumPileStartingHeight =
                    plumPileStartingHeight + j * plumPileHeight +
                    j * plumPileVerticalDistance; // 当前遍历到的梅桩的起始高度

                for (int x = singlePlumPileStartingWidth; x < singlePlumPileStartingWidth + plumPileWidth; x++)
                {
                    for (int y = singlePlumPileStartingHeight; y < singlePlumPileStartingHeight + plumPileHeight; y++)
                    {
                        // The whole block is first emptied on both layers, leaving no tile inside,
                        // and its outline is then set to wall; a block 1 or 2 cells thick is all
                        // outline and so becomes solid wall.
                        groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);
                        bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0), null);

                        // Outline cells are the first and last x and the first and last y of the
                        // block.
                        if (x == singlePlumPileStartingWidth || x == singlePlumPileStartingWidth + plumPileWidth - 1 ||
                            y == singlePlumPileStartingHeight || y == singlePlumPileStartingHeight + plumPileHeight - 1)
                        {
                            groundTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0),
                                null);
                            bottomWallTilemap.SetTile(new Vector3Int(x + startPointOffset.x, y + startPointOffset.y, 0),
                                bottomWallTilebase[CurrentScene]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws a room with a square in its middle, either a walled outline or a patch of decor or
    /// holes, and sometimes grows the room right and then up by repeating that layout. width,
    /// height, regularRectangleThickness and startPointOffset are all rewritten, so callers read
    /// the final size from the fields afterwards.
    /// </summary>
    public void GenerateRegularRectangle()
    {
        isEmptyRoom = false;

        // Rolls 0 through 70 pick the walled outline; other rolls fill the square with terrain.
        bool isBigStone = Random.Range(0, 100) <= 70; // 是否为长块石，70%概率是，3成概率是农田
        bool isSpecialTerrain = false; // 是否为孔洞地形
        bool isHorizontalTransform = false; // 是否水平口字变种
        bool isVerticalTransform = false; // 是否竖直口字变种

        // The transform path keeps width and height and shifts the origin for the later growth;
        // the other path doubles both and recentres from startPoint.
        if (Random.Range(0f, 100f) <= regularRectangleTransformRatio)
        {
            // The first roll, from height / 6 to height / 4, becomes the margin between the outer
            // wall and the square on the next line: width 24 and a roll of 6 give (24 - 6) / 2 - 1
            // = 8, so the square spans indices 8 to 15, 8 cells wide.
            regularRectangleThickness = Random.Range(height / 6, height / 4 + 1);
            regularRectangleThickness = (width - regularRectangleThickness) / 2 - 1;

            isHorizontalTransform = true;
            // The room will gain width - margin - 1 columns, so the origin moves left by the
            // change in centring: maxWidth 60, width 24 and margin 8 give 36 / 2 - (60 - 39) / 2 =
            // 18 - 10 = 8.
            startPointOffset -= Vector3Int.right *
                                ((maxWidth - width) / 2 - (maxWidth - (width + (width - regularRectangleThickness - 1))) / 2);

            isVerticalTransform = true;
            // The same recentring on y for the rows the upward copy will add.
            startPointOffset -= Vector3Int.up *
                                ((maxHeight - height) / 2 - (maxHeight - (height + (height - regularRectangleThickness - 1))) /
                                 2);
        }
        else
        {
            // Doubling changes the fields themselves, so the rest of the method and any caller use
            // the doubled size.
            height *= 2;
            width *= 2;
            // Same margin rule on the doubled size: width 48 and a roll of 12 give (48 - 12) / 2 -
            // 1 = 17.
            regularRectangleThickness = Random.Range(height / 6, height / 4 + 1);
            regularRectangleThickness = (width - regularRectangleThickness) / 2 - 1;
            // Centres the doubled room in the maxWidth by maxHeight area; maxWidth 60 and width 48
            // put x 6 cells right of startPoint.
            startPointOffset = startPoint + Vector3Int.right * (maxWidth - width) / 2 +
                               Vector3Int.up * (maxHeight - height) / 2;
        }

        #region 口

        // Stone case: only the square's outline gets wall and its inside gets no tile; cells
        // outside the square get floor, or wall on the outer ring.
        if (isBigStone) // 大石头口字
        {
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // One margin bounds both axes, inclusive at both ends.
                    if (i >= regularRectangleThickness && i <= width - 1 - regularRectangleThickness &&
                        j >= regularRectangleThickness && j <= height - 1 - regularRectangleThickness)
                    {
                        // 根据隔膜的厚度计算口字内的起始点和终点位置
                        if (i == regularRectangleThickness || i == width - 1 - regularRectangleThickness ||
                            j == regularRectangleThickness ||
                            j == height - 1 - regularRectangleThickness) // 计算口字的边界
                        {
                            bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                bottomWallTilebase[CurrentScene]);
                        }
                    }
                    else if (i != 0 && j != 0 && i != width - 1 && j != height - 1)
                    {
                        groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                            groundTilebaseList[CurrentScene][0]);
                    }
                    else
                    {
                        bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                            bottomWallTilebase[CurrentScene]);
                    }
                }
            }
        }
        else // 非大石头口字
        {
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Terrain case: the whole square, outline included, goes on the holes or
                    // special terrain layer, with no floor under it.
                    if (i >= regularRectangleThickness && i <= width - 1 - regularRectangleThickness &&
                        j >= regularRectangleThickness && j <= height - 1 - regularRectangleThickness)
                    {
                        // 根据隔膜的厚度计算口字内的起始点和终点位置
                        if (isSpecialTerrain)
                        {
                            holesTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                holesTilebase[CurrentScene]);
                        }
                        else
                        {
                            specialTerrainTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                groundDecorationTilebase[CurrentScene]);
                        }
                    }
                    else if (i != 0 && j != 0 && i != width - 1 && j != height - 1)
                    {
                        groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                            groundTilebaseList[CurrentScene][0]);
                    }
                    else
                    {
                        bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                            bottomWallTilebase[CurrentScene]);
                    }
                }
            }
        }

        #endregion

        // Opens the right wall from j = 1 to height - 2, turning each wall cell into floor; the
        // corners stay wall.
        if (isHorizontalTransform) // 水平口字变种
        {
            for (int i = 1; i < height - 1; i++) // 删除右边墙
            {
                // GetTile returns null for an empty cell, which converts to false here.
                if (bottomWallTilemap.GetTile(new Vector3Int(width - 1 + startPointOffset.x, i + startPointOffset.y, 0)))
                {
                    bottomWallTilemap.SetTile(
                        new Vector3Int(width - 1 + startPointOffset.x, i + startPointOffset.y, 0), null);
                    groundTilemap.SetTile(new Vector3Int(width - 1 + startPointOffset.x, i + startPointOffset.y, 0),
                        groundTilebaseList[CurrentScene][0]);
                }
            }

            if (isBigStone)
            {
                #region 大石头口字

                // Sweeps from column width - 1 - margin to the new last column 2 * width - margin
                // - 2; with width 24 and margin 8 that is 15 to 38. Starting on the first square's
                // right column brings it into this pass, where the wall check below keeps it.
                for (int i = width - 1 - regularRectangleThickness;
                     i < width - 1 + (width - regularRectangleThickness);
                     i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        // The second square starts on the old right wall column, width - 1, and
                        // matches the first square's side: columns 23 to 30 in the example, on the
                        // same rows.
                        if (i >= width - 1 &&
                            i <= width - 1 - regularRectangleThickness + (width - 1 - regularRectangleThickness) &&
                            j >= regularRectangleThickness && j <= height - 1 - regularRectangleThickness)
                        {
                            // 根据隔膜的厚度计算口字内的起始点和终点位置
                            if (i == width - 1 || i == width - 1 - regularRectangleThickness +
                                (width - 1 - regularRectangleThickness) ||
                                j == regularRectangleThickness || j == height - 1 - regularRectangleThickness) // 计算口字的边界
                            {
                                // Ground is removed first so an outline cell holds wall alone.
                                if (groundTilemap.GetTile(
                                    new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                                {
                                    groundTilemap.SetTile(
                                        new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0), null);
                                }

                                bottomWallTilemap.SetTile(
                                    new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                    bottomWallTilebase[CurrentScene]);
                            }
                        }
                        else if (j != 0 && i != width - 1 - regularRectangleThickness + (width - 1) &&
                                 j != height - 1)
                        {
                            // Inner cells of the swept part get floor only when no wall is there
                            // yet, which keeps the first square's right edge.
                            if (!bottomWallTilemap.GetTile(
                                new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                            {
                                groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                    groundTilebaseList[CurrentScene][0]);
                            }
                        }
                        else
                        {
                            // The top and bottom rows and the new far right column, 2 * width -
                            // margin - 2, become wall, closing the grown room.
                            bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                bottomWallTilebase[CurrentScene]);
                        }
                    }
                }

                #endregion
            }
            else
            {
                #region 非大石头口字

                // Same sweep and bounds as the stone case, but the second square is cleared of
                // floor and filled with terrain.
                for (int i = width - 1 - regularRectangleThickness;
                     i < width - 1 + (width - regularRectangleThickness);
                     i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        if (i >= width - 1 &&
                            i <= width - 1 - regularRectangleThickness + (width - 1 - regularRectangleThickness) &&
                            j >= regularRectangleThickness && j <= height - 1 - regularRectangleThickness)
                        {
                            groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                null);
                            // 根据隔膜的厚度计算口字内的起始点和终点位置
                            if (isSpecialTerrain)
                            {
                                holesTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                    holesTilebase[CurrentScene]);
                            }
                            else
                            {
                                specialTerrainTilemap.SetTile(
                                    new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                    groundDecorationTilebase[CurrentScene]);
                            }
                        }
                        else if (j != 0 && i != width - 1 - regularRectangleThickness + (width - 1) &&
                                 j != height - 1)
                        {
                            // Cells already holding holes or special terrain, such as the first
                            // square's right column, get no floor.
                            if (!holesTilemap.GetTile(
                                    new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)) &&
                                !specialTerrainTilemap.GetTile(
                                    new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                            {
                                groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                    groundTilebaseList[CurrentScene][0]);
                            }
                        }
                        else
                        {
                            bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                                bottomWallTilebase[CurrentScene]);
                        }
                    }
                }

                #endregion
            }

            // Nested in the horizontal branch, so the upward copy always spans the grown width of
            // 2 * width - margin - 1 columns.
            if (isVerticalTransform) // 竖直口字变种
            {
                // Opens the top wall between the two corners of the grown width, turning wall into
                // floor.
                for (int i = 1; i < width + (width - regularRectangleThickness) - 1; i++) // 删除上边墙
                {
                    if (bottomWallTilemap.GetTile(new Vector3Int(i + startPointOffset.x,
                        (height - 1) + startPointOffset.y, 0)))
                    {
                        bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, (height - 1) + startPointOffset.y, 0),
                            null);
                        groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, (height - 1) + startPointOffset.y, 0),
                            groundTilebaseList[CurrentScene][0]);
                    }
                }

                // Copies source rows margin to height - 1 up by height - 1 - margin: source row
                // margin lands on the old top row and source row height - 1 becomes the new top
                // row. With height 24 and margin 8, rows 8 to 23 go to rows 23 to 38.
                for (int i = 0; i < width + (width - regularRectangleThickness); i++) // 向上复制口字
                {
                    for (int j = regularRectangleThickness; j < height; j++)
                    {
                        // Each target cell loses its floor and wall before one source layer is
                        // copied, tried in the order floor, special terrain, wall, holes, so only
                        // the first layer found is copied.
                        groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x,
                            j + (height - 1 - regularRectangleThickness) + startPointOffset.y, 0), null);
                        bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x,
                            j + (height - 1 - regularRectangleThickness) + startPointOffset.y, 0), null);

                        // The last source row becomes the new top wall across the inner columns.
                        // Row height - 1 is also where j = margin writes, but that value is read
                        // back only at the outer two columns, where both rows hold side wall.
                        if (i >= 1 && i <= width + (width - regularRectangleThickness) - 2 && j == height - 1)
                        {
                            bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x,
                                    j + (height - 1 - regularRectangleThickness) + startPointOffset.y, 0),
                                bottomWallTilebase[CurrentScene]);
                        }
                        else if (groundTilemap.GetTile(
                            new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                        {
                            groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x,
                                    j + (height - 1 - regularRectangleThickness) + startPointOffset.y, 0),
                                groundTilebaseList[CurrentScene][0]);
                        }
                        else if (specialTerrainTilemap.GetTile(
                            new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                        {
                            specialTerrainTilemap.SetTile(new Vector3Int(i + startPointOffset.x,
                                    j + (height - 1 - regularRectangleThickness) + startPointOffset.y, 0),
                                groundDecorationTilebase[CurrentScene]);
                        }
                        else if (bottomWallTilemap.GetTile(
                            new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                        {
                            bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x,
                                    j + (height - 1 - regularRectangleThickness) + startPointOffset.y, 0),
                                bottomWallTilebase[CurrentScene]);
                        }
                        else if (holesTilemap.GetTile(
                            new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0)))
                        {
                            holesTilemap.SetTile(new Vector3Int(i + startPointOffset.x,
                                    j + (height - 1 - regularRectangleThickness) + startPointOffset.y, 0),
                                holesTilebase[CurrentScene]);
                        }
                    }
                }
            }
        }

        if (isHorizontalTransform)
        {
            // Writes the grown size back: width 24 with margin 8 becomes 24 + 15 = 39, and height
            // grows the same way when the upward copy ran; the non-transform path keeps its
            // doubled size.
            width += width - regularRectangleThickness - 1; // 计算右中厢房x坐标

            if (isVerticalTransform)
            {
                height += height - regularRectangleThickness - 1; // 计算上厢房y坐标
            }
        }
    }

    /// <summary>
    /// Draws a walled room, then two to four rectangular obstacles in separate cells of a 3 by 3
    /// grid, each grown from a random corner in a direction that fits, with random floor gaps cut
    /// into its four edges.
    /// </summary>
    public void GenerateIrregularRectangle()
    {
        isEmptyRoom = false;

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                if (i != 0 && j != 0 && i != width - 1 && j != height - 1)
                {
                    groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        groundTilebaseList[CurrentScene][0]);
                }
                else
                {
                    bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y, 0),
                        bottomWallTilebase[CurrentScene]);
                }
            }
        }

        // Rolls 0 through 70 make wall obstacles; otherwise they go on the holes or special
        // terrain layer.
        bool isBottomWall = Random.Range(0, 100) <= 70;
        bool isSpecialTerrain = false;

        // The exclusive max gives 2, 3 or 4 obstacles.
        irregularObstacleCount = Random.Range(2, 5);

        // 随机生成样式
        List<int> remainNumList = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 }; // 可填充障碍的位置列表
        // Cells are numbered 0 to 8; cell n lies in block column n / 3 and block row n % 3, as the
        // start point formula below uses them.
        List<int> criticalNumList = new List<int>(); // 已选中的障碍位置

        // Four obstacles use a fixed set: the corners 0, 2, 6, 8 or the edge middles 1, 3, 5, 7,
        // none of which differ by 1 or 3.
        if (irregularObstacleCount == 4)
        {
            if (Random.Range(0, 2) == 0)
            {
                criticalNumList.Add(0);
                criticalNumList.Add(2);
                criticalNumList.Add(6);
                criticalNumList.Add(8);
            }
            else
            {
                criticalNumList.Add(1);
                criticalNumList.Add(3);
                criticalNumList.Add(5);
                criticalNumList.Add(7);
            }
        }
        else
        {
            // Fewer obstacles are picked by rejection: a random remaining cell is kept only if
            // none of n - 1, n + 1, n - 3 or n + 3 is already chosen.
            while (criticalNumList.Count < irregularObstacleCount)
            {
                List<int> temp = new List<int>();
                // seed is an index into remainNumList, not a cell number; a rejected cell stays in
                // the list and can be drawn again.
                int seed = Random.Range(0, remainNumList.Count);
                temp.Add(remainNumList[seed] - 1);
                temp.Add(remainNumList[seed] + 1);
                temp.Add(remainNumList[seed] - 3);
                temp.Add(remainNumList[seed] + 3);

                bool isIsolated = true;

                for (int i = 0; i < temp.Count; i++)
                {
                    if (criticalNumList.Contains(temp[i])) // 随机抽取的数字的上下左右4格是否有在随机数组里
                    {
                        isIsolated = false;
                        break;
                    }
                }

                if (isIsolated)
                {
                    // Accepted cells leave the list so they cannot be chosen twice.
                    criticalNumList.Add(remainNumList[seed]);
                    remainNumList.Remove(remainNumList[seed]);
                }
            }
        }

        // Side of one block: the interior inside a 3 cell margin, height - 6, split in three;
        // height 24 gives blocks of 6 covering 3 to 20. Height sets both axes.
        int fragment = (height - 6) / 3; // 3等分每个区域的长宽

        for (int i = 0; i < criticalNumList.Count; i++)
        {
            // The budget runs from r to 2r - 1 with r = round(((height - 6) / 6)^2); height 24
            // gives r = 9 and a budget of 9 to 17.
            int areaBudget = Random.Range(
                Mathf.RoundToInt(Mathf.Pow(((height - 6) / 6f), 2f)),
                Mathf.RoundToInt(Mathf.Pow(((height - 6) / 6f), 2f)) * 2); // 水平障碍能量估值
            int obstacleHeight = 0;
            int obstacleWidth = 0;

            // The first entry of irregularAreaList not above the budget picks the size from the
            // same index of the height and width lists; if none fits, both stay 0 and the fill
            // loop draws no cells.
            for (int j = 0; j < irregularAreaList.Count; j++)
            {
                if (areaBudget >= irregularAreaList[j])
                {
                    obstacleHeight = irregularHeightList[j];
                    obstacleWidth = irregularWidthList[j];
                    break;
                }
            }

            // Start point: the 3 cell margin plus the block offset plus a random step inside the
            // block. With fragment 6 and cell 5, x falls in 9 to 14 and y in 15 to 20.
            Vector2Int singleSpecialTerrainStartingPoint1st = Vector2Int.right * 3 +
                                                              Vector2Int.up * 3 +
                                                              new Vector2Int(fragment * (criticalNumList[i] / 3) +
                                                                             Random.Range(0, fragment),
                                                                  fragment * (criticalNumList[i] % 3) +
                                                                  Random.Range(0,
                                                                      fragment)); // 当前遍历到的特殊地形的起始点

            // Paired x and y signs for each direction whose rectangle stays inside 3 to 3 + 3 *
            // fragment; one shared index keeps each pair together.
            List<int> eligibleList1 = new List<int>();
            List<int> eligibleList2 = new List<int>();

            // Growing in + must keep start plus size below 3 + 3 * fragment; growing in - must
            // keep start minus size at or above 3.
            if (singleSpecialTerrainStartingPoint1st.x + obstacleWidth < 3 + fragment * 3 &&
                singleSpecialTerrainStartingPoint1st.y + obstacleHeight < 3 + fragment * 3)
            {
                eligibleList1.Add(1);
                eligibleList2.Add(1);
            }

            if (singleSpecialTerrainStartingPoint1st.x + obstacleWidth < 3 + fragment * 3 &&
                singleSpecialTerrainStartingPoint1st.y - obstacleHeight >= 3)
            {
                eligibleList1.Add(1);
                eligibleList2.Add(-1);
            }

            if (singleSpecialTerrainStartingPoint1st.x - obstacleWidth >= 3 &&
                singleSpecialTerrainStartingPoint1st.y + obstacleHeight < 3 + fragment * 3)
            {
                eligibleList1.Add(-1);
                eligibleList2.Add(1);
            }

            if (singleSpecialTerrainStartingPoint1st.x - obstacleWidth >= 3 &&
                singleSpecialTerrainStartingPoint1st.y - obstacleHeight >= 3)
            {
                eligibleList1.Add(-1);
                eligibleList2.Add(-1);
            }

            // The same index reads both lists, so the chosen x and y signs come from one
            // direction.
            int randomDirection = Random.Range(0, eligibleList1.Count);
            int arrow1st = eligibleList1[randomDirection];
            int arrow2ed = eligibleList2[randomDirection];

            // Fills obstacleWidth by obstacleHeight cells stepping from the start by the chosen
            // signs, so the start is always one corner of the obstacle.
            for (int j = 0; j < obstacleWidth; j++)
            {
                for (int k = 0; k < obstacleHeight; k++)
                {
                    Vector2Int singleSpecialTerrainStartingPoint2ed =
                        singleSpecialTerrainStartingPoint1st +
                        new Vector2Int(j * arrow1st, k * arrow2ed); // 当前遍历到的特殊地形之内的某个点

                    // Wall obstacles are set over the floor already laid there.
                    if (isBottomWall)
                    {
                        bottomWallTilemap.SetTile(
                            new Vector3Int(singleSpecialTerrainStartingPoint2ed.x + startPointOffset.x,
                                singleSpecialTerrainStartingPoint2ed.y + startPointOffset.y, 0),
                            bottomWallTilebase[CurrentScene]);
                    }
                    else if (isSpecialTerrain)
                    {
                        holesTilemap.SetTile(new Vector3Int(singleSpecialTerrainStartingPoint2ed.x + startPointOffset.x,
                                singleSpecialTerrainStartingPoint2ed.y + startPointOffset.y, 0),
                            holesTilebase[CurrentScene]);
                    }
                    else
                    {
                        specialTerrainTilemap.SetTile(
                            new Vector3Int(singleSpecialTerrainStartingPoint2ed.x + startPointOffset.x,
                                singleSpecialTerrainStartingPoint2ed.y + startPointOffset.y, 0),
                            groundDecorationTilebase[CurrentScene]);
                    }
                }
            }

            // A budget of 15 or more allows up to 3 gaps per edge and passes the edge roll at up
            // to 50; smaller budgets allow up to 2 gaps and pass at up to 30.
            int maxHoleNums = areaBudget >= 15 ? 4 : 3;
            int breechProbability = areaBudget >= 15 ? 50 : 30;

            // Scratch lists shared by all four edges; each edge clears them before use.
            List<int> tempList = new List<int>();
            List<int> tempXYList = new List<int>();
            List<int> pierceAreaList = new List<int>();

            // 随机破口1
            if (Random.Range(0, 100) <= breechProbability)
            {
                // First edge: the row at the start corner, offsets running along the width.
                tempList.Clear(); pierceAreaList.Clear();

                for (int j = 0; j < obstacleWidth; j++)
                {
                    tempList.Add(j);
                }

                // Each draw is an index below tempList's current count; that number is recorded as
                // the offset and the equal value is removed from tempList.
                int holeNums = Random.Range(1, maxHoleNums);
                for (; holeNums > 0; holeNums--)
                {
                    int seed = Random.Range(0, tempList.Count);
                    pierceAreaList.Add(seed);
                    tempList.Remove(seed);
                }

                for (int j = 0; j < pierceAreaList.Count; j++)
                {
                    Vector2Int breachTile = singleSpecialTerrainStartingPoint1st +
                                            new Vector2Int(pierceAreaList[j] * arrow1st,
                                                0 * arrow2ed); // 当前遍历到的特殊地形之内的某个点

                    // A gap cell is emptied on the wall, holes and special terrain layers and
                    // given floor, so it opens whatever the obstacle was made of.
                    bottomWallTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0),
                        null);
                    holesTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0), null);
                    specialTerrainTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0), null);
                    groundTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0),
                        groundTilebaseList[CurrentScene][0]);
                }
            }

            // 随机破口2
            if (Random.Range(0, 100) <= breechProbability)
            {
                // Second edge: the far row, obstacleHeight - 1 steps along the y sign.
                tempList.Clear();
                pierceAreaList.Clear();

                for (int j = 0; j < obstacleWidth; j++)
                {
                    tempList.Add(j);
                }

                int holeNums = Random.Range(1, maxHoleNums);
                for (; holeNums > 0; holeNums--)
                {
                    int seed = Random.Range(0, tempList.Count);
                    pierceAreaList.Add(seed);
                    tempList.Remove(seed);
                }

                for (int j = 0; j < pierceAreaList.Count; j++)
                {
                    Vector2Int breachTile = singleSpecialTerrainStartingPoint1st +
                                            new Vector2Int(pierceAreaList[j] * arrow1st,
                                                (obstacleHeight - 1) * arrow2ed); // 当前遍历到的特殊地形之内的某个点

                    bottomWallTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0),
                        null);
                    holesTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0), null);
                    specialTerrainTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0), null);
                    groundTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0),
                        groundTilebaseList[CurrentScene][0]);
                }
            }

            // 随机破口3
            if (Random.Range(0, 100) <= breechProbability)
            {
                // Third edge: the column at the start corner, with offsets drawn along the
                // obstacle's height.
                tempXYList.Clear();
                pierceAreaList.Clear();

                for (int j = 0; j < obstacleHeight; j++)
                {
                    tempXYList.Add(j);
                }

                int holeNums = Random.Range(1, maxHoleNums);
                for (; holeNums > 0; holeNums--)
                {
                    int seed = Random.Range(0, tempXYList.Count);
                    pierceAreaList.Add(seed);
                    tempXYList.Remove(seed);
                }

                for (int j = 0; j < pierceAreaList.Count; j++)
                {
                    Vector2Int breachTile = singleSpecialTerrainStartingPoint1st +
                                            new Vector2Int(0 * arrow1st,
                                                pierceAreaList[j] * arrow2ed); // 当前遍历到的特殊地形之内的某个点

                    bottomWallTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0),
                        null);
                    holesTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0), null);
                    specialTerrainTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0), null);
                    groundTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0),
                        groundTilebaseList[CurrentScene][0]);
                }
            }

            // 随机破口4
            if (Random.Range(0, 100) <= breechProbability)
            {
                // Fourth edge: the far column, obstacleWidth - 1 steps along the x sign.
                tempXYList.Clear();
                pierceAreaList.Clear();

                for (int j = 0; j < obstacleHeight; j++)
                {
                    tempXYList.Add(j);
                }

                int holeNums = Random.Range(1, maxHoleNums);
                for (; holeNums > 0; holeNums--)
                {
                    int seed = Random.Range(0, tempXYList.Count);
                    pierceAreaList.Add(seed);
                    tempXYList.Remove(seed);
                }

                for (int j = 0; j < pierceAreaList.Count; j++)
                {
                    Vector2Int breachTile = singleSpecialTerrainStartingPoint1st +
                                            new Vector2Int(
                                                (obstacleWidth - 1) * arrow1st,
                                                pierceAreaList[j] * arrow2ed); // 当前遍历到的特殊地形之内的某个点

                    bottomWallTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0),
                        null);
                    holesTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0), null);
                    specialTerrainTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0), null);
                    groundTilemap.SetTile(
                        new Vector3Int(breachTile.x + startPointOffset.x, breachTile.y + startPointOffset.y, 0),
                        groundTilebaseList[CurrentScene][0]);
                }
            }
        }
    }
}

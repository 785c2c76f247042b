/*
 * Lays out one floor as a grid of equal-sized slots, each holding at most one room. A random walk
 * places a chain of battle rooms, more battle rooms then branch off cells already placed, and
 * special rooms are attached to battle rooms last. Each room is painted into the shared tilemaps,
 * given a room component and, where needed, a mask, and joined by a corridor to the room it grew
 * from. Parallel lists (grid cells, slot starts, centred starts, sizes, room types, masks) share
 * one room index, which the corridor code reads back for the parent room. Doors, top walls and
 * shadows are generated only once every room and corridor exists.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Tilemaps;

#pragma warning disable
public partial class TilemapManager : MMSingleton<TilemapManager>, MMEventListener<MMGameEvent>, MMEventListenerBase, MMEventListener<MMSaveGameEvent>
{
    /// <summary>
    /// Builds the whole floor in one pass. Battle rooms take room indices 0 to battleRoomCount-1,
    /// and the k-th special room takes battleRoomCount + k. rectangleMatrix, startPointList,
    /// startPointOffsetList, widthList, heightList and tilemapRoomTypeList each get one entry per
    /// room in that order, so an index into one list names the same room in the others. The fields
    /// width, height, startPoint and startPointOffset are scratch state for the room being built
    /// and are overwritten for each new room.
    /// </summary>
    public void GenerateRectangles()
    {
        // Clear runs first, and the two seeds that follow give room 0 grid cell (0,0) and slot
        // start (0,0,0) before any loop runs. That is why the chain loop adds a cell and a slot
        // start only when i != 0.
        this.Clear();
        this.rectangleMatrix.Add(Vector2Int.zero);
        this.startPointList.Add(Vector3Int.zero);
        // Integer Random.Range excludes its upper bound, so the chain length is battleRoomCount-2,
        // battleRoomCount-1 or battleRoomCount; with battleRoomCount 8 it is 6, 7 or 8. The branch
        // loop below makes up any shortfall, so the floor always ends with exactly battleRoomCount
        // battle rooms.
        int initialRoomCount = UnityEngine.Random.Range(this.battleRoomCount - 2, this.battleRoomCount + 1);
        for (int i = 0; i < initialRoomCount; i++)
        {
            // One roll drives two choices: this chain picks the size category passed to
            // InitRectangle, and the chain further down picks the generator. Both compare the roll
            // against running sums of randomFactor1 to randomFactor7, so each factor is a share of
            // the 0 to 100 range, and anything above their total falls to the random-obstacle
            // case.
            float roll = UnityEngine.Random.Range(0f, 100f);
            // The first five factors together map to the common category. With all seven factors
            // at 10, a roll of 42.3 is below 50 and gives the common category, 55 gives regular,
            // 65 gives irregular, and 70 or more gives the random-obstacle category.
            if (roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5)
            {
                this.InitRectangle(RectangleType.RectangleType_CommonRectangle);
            }
            else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6)
            {
                this.InitRectangle(RectangleType.RectangleType_RegularRectangle);
            }
            else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6 + this.randomFactor7)
            {
                this.InitRectangle(RectangleType.RectangleType_IrregularRectangle);
            }
            else
            {
                this.InitRectangle(RectangleType.RectangleType_RandomObstacleRectangle);
            }
            // Room 0 keeps the origin slot seeded above, so it gets no step and no corridor.
            if (i != 0)
            {
                Vector2Int nextPos;
                int direction;
                // Draws directions until one both avoids stepping straight back and leads to an
                // unoccupied grid cell. nextPos is reset from lastRectPos on every try, so a
                // rejected step leaves no trace.
                while (true)
                {
                    nextPos = this.lastRectPos;
                    direction = UnityEngine.Random.Range(0, 4);
                    bool isValid;
                    // A direction is rejected when it is the opposite of the previous step (0
                    // right against 2 left, 1 up against 3 down), because that step would lead
                    // back to the cell the chain just came from.
                    switch (this.lastDirection)
                    {
                        case 0:
                            isValid = direction != 2;
                            break;
                        case 1:
                            isValid = direction != 3;
                            break;
                        case 2:
                            isValid = direction != 0;
                            break;
                        case 3:
                            isValid = direction != 1;
                            break;
                        default:
                            isValid = false;
                            break;
                    }
                    if (isValid)
                    {
                        // Direction codes used throughout the method: 0 is right (+x), 1 is up
                        // (+y), 2 is left (-x) and 3 is down (-y).
                        switch (direction)
                        {
                            case 0:
                                nextPos += Vector2Int.right;
                                break;
                            case 1:
                                nextPos += Vector2Int.up;
                                break;
                            case 2:
                                nextPos += Vector2Int.left;
                                break;
                            case 3:
                                nextPos += Vector2Int.down;
                                break;
                        }
                        // Linear scan of every placed cell; a match marks the step invalid, and
                        // the outer loop draws again.
                        foreach (Vector2Int occupied in this.rectangleMatrix)
                        {
                            if (occupied.x == nextPos.x && occupied.y == nextPos.y)
                            {
                                isValid = false;
                                break;
                            }
                        }
                        if (isValid)
                        {
                            break;
                        }
                    }
                }
                // The cell is recorded before the room is generated, so every later search treats
                // it as taken; lastRectPos makes it the new head of the chain.
                this.rectangleMatrix.Add(nextPos);
                this.lastRectPos = nextPos;
                // Each grid step moves the slot start by a full slot plus the roomOffset gap,
                // whatever size the previous room had. With maxWidth 30 and roomOffset 6, a step
                // right adds 36 to x and a step left subtracts 36.
                switch (direction)
                {
                    case 0:
                        this.startPoint += Vector3Int.right * (this.maxWidth + this.roomOffset);
                        break;
                    case 1:
                        this.startPoint += Vector3Int.up * (this.maxHeight + this.roomOffset);
                        break;
                    case 2:
                        this.startPoint += Vector3Int.right * -(this.maxWidth + this.roomOffset);
                        break;
                    case 3:
                        this.startPoint += Vector3Int.up * -(this.maxHeight + this.roomOffset);
                        break;
                }
                // Centres a room of the current width and height inside its slot, using integer
                // division. With maxWidth 30 and width 21 the room starts (30-21)/2 = 4 tiles
                // right of the slot start; with maxHeight 30 and height 17 it starts 6 tiles up.
                // The line reads width and height as they stand after the InitRectangle call
                // above.
                this.startPointOffset = this.startPoint + Vector3Int.right * (this.maxWidth - this.width) / 2 + Vector3Int.up * (this.maxHeight - this.height) / 2;
                // Appended at index i, so the index matches the room index; room 0's entry is the
                // seed added before the loop.
                this.startPointList.Add(this.startPoint);
                this.lastDirection = direction;
            }
            // Same roll, finer split: inside the common category, each of randomFactor1 to
            // randomFactor5 selects one generator. With all factors at 10, a roll of 42.3 falls
            // between 40 and 50 and runs GeneratePlumPileRectangle. Both chains use the same
            // bounds, so the category picked above always contains the generator picked here.
            if (roll >= 0f && roll < this.randomFactor1)
            {
                this.GenerateBasicRectangle();
            }
            else if (roll >= this.randomFactor1 && roll < this.randomFactor1 + this.randomFactor2)
            {
                this.GenerateDefectiveRectangle();
            }
            else if (roll >= this.randomFactor1 + this.randomFactor2 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3)
            {
                this.GenerateSymmetricalGapRectangle();
            }
            else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4)
            {
                this.GenerateStaggeredGapRectangle();
            }
            else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5)
            {
                this.GeneratePlumPileRectangle();
            }
            else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6)
            {
                this.GenerateRegularRectangle();
            }
            else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6 + this.randomFactor7)
            {
                this.GenerateIrregularRectangle();
            }
            else
            {
                this.GenerateRandomDefaultObstacleRectangle();
            }
            // Runs after the generator, so it works on the room just painted; each battle room
            // gets one call.
            this.GenerateDestructibleObjects();
            // Later rooms read these three lists back by index when they build a corridor from
            // this room, so all three must be appended for every room in the same order.
            this.heightList.Add(this.height);
            this.widthList.Add(this.width);
            this.startPointOffsetList.Add(this.startPointOffset);
            GameObject roomObject = new GameObject("BattleRoom");
            roomObject.transform.SetParent(this.RoomRoot);
            // The room object sits one tile inside the room's lower-left corner, at
            // startPointOffset plus (1,1).
            roomObject.transform.localPosition = new Vector2(this.startPointOffset.x + 1, this.startPointOffset.y + 1);
            TilemapNormalRoom tilemapNormalRoom = roomObject.AddComponent<TilemapNormalRoom>();
            // Battle rooms pass their room index and two vectors derived from the room size; for a
            // 21 by 17 room these are (17,13) and (19,15)/2 = (9.5,7.5).
            tilemapNormalRoom.Initialization(i, new Vector2(this.width - 4, this.height - 4), new Vector2(this.width - 2, this.height - 2) / 2f);
            // BattleRooms holds battle rooms only, in room-index order, so for these rooms its
            // index equals the room index.
            this.BattleRooms.Add(tilemapNormalRoom);
            tilemapNormalRoom.tilemapRoomType = TilemapRoomType.TilemapRoomType_Battle;
            this.tilemapRoomTypeList.Add(TilemapRoomType.TilemapRoomType_Battle);
            // SetParent with false keeps the mask prefab's local transform relative to the room
            // instead of keeping its world position. RoomMasks gets one entry per battle room, so
            // its index matches the room index.
            GameObject maskObject = UnityEngine.Object.Instantiate<GameObject>(this.RoomMask);
            maskObject.transform.SetParent(roomObject.transform, false);
            FxRoomMask roomMask = maskObject.GetComponent<FxRoomMask>();
            roomMask.InitMask(this.width, this.height);
            this.RoomMasks.Add(roomMask);
            // lastDirection was set to direction just above, so both describe the step from room
            // i-1 to room i. In this loop the corridor always starts at room i-1.
            if (i != 0)
            {
                switch (this.lastDirection)
                {
                    case 0:
                        // Step right: the corridor starts on the first column past the previous
                        // room's right edge, on the slot's middle row, and its length is the
                        // column gap between the two rooms. Previous room at x 4 with width 21,
                        // new room at x 38: the corridor starts at x 25 with length |4-38|-21 =
                        // 13, which reaches x 37, the column just before the new room.
                        this.GenerateConnectedPath(new Vector3Int(this.startPointOffsetList[i - 1].x + this.widthList[i - 1], this.startPointList[i - 1].y + this.maxHeight / 2, 0), Mathf.Abs(this.startPointOffsetList[i - 1].x - this.startPointOffset.x) - this.widthList[i - 1], this.lastDirection);
                        break;
                    case 1:
                        // Step up: the corridor starts on the row just above the previous room, in
                        // column slot start + maxWidth/2 - 1. Its length is the vertical distance
                        // between the two centred starts minus the previous room's height, which
                        // is the number of rows between the rooms.
                        this.GenerateConnectedPath(new Vector3Int(this.startPointList[i - 1].x + this.maxWidth / 2 - 1, this.startPointOffsetList[i - 1].y + this.heightList[i - 1], 0), Mathf.Abs(this.startPointOffsetList[i - 1].y - this.startPointOffset.y) - this.heightList[i - 1], this.lastDirection);
                        break;
                    case 2:
                        // Step left: the corridor starts one column left of the previous room, and
                        // the gap is measured against the new room's width because the new room
                        // lies on the left. Previous room at x 4, new room at x -32 with width 21:
                        // the corridor starts at x 3 with length 36-21 = 15. The new room ends at
                        // x -12, and x 3 down to x -11 is 15 columns.
                        this.GenerateConnectedPath(new Vector3Int(this.startPointOffsetList[i - 1].x - 1, this.startPointList[i - 1].y + this.maxHeight / 2, 0), Mathf.Abs(this.startPointOffsetList[i - 1].x - this.startPointOffset.x) - this.width, this.lastDirection);
                        break;
                    case 3:
                        // Step down mirrors the up case: the corridor starts one row below the
                        // previous room, and the new room's height is subtracted.
                        this.GenerateConnectedPath(new Vector3Int(this.startPointList[i - 1].x + this.maxWidth / 2 - 1, this.startPointOffsetList[i - 1].y - 1, 0), Mathf.Abs(this.startPointOffsetList[i - 1].y - this.startPointOffset.y) - this.height, this.lastDirection);
                        break;
                }
                // pathMatrix records each corridor as a pair of room indices, parent first.
                this.pathMatrix.Add(new Vector2Int(i - 1, i));
            }
            // roomIndex counts battle rooms: this loop and the branch loop each increment it once
            // per room, and special rooms do not.
            this.roomIndex++;
        }
        // Branch rooms fill the gap between the chain length and battleRoomCount; when the chain
        // already holds battleRoomCount rooms, this block is skipped.
        if (initialRoomCount < this.battleRoomCount)
        {
            for (int j = 0; j < this.battleRoomCount - initialRoomCount; j++)
            {
                // Same two-stage roll as in the chain loop: it picks the InitRectangle category
                // here and the generator further down.
                float roll = UnityEngine.Random.Range(0f, 100f);
                if (roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5)
                {
                    this.InitRectangle(RectangleType.RectangleType_CommonRectangle);
                }
                else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6)
                {
                    this.InitRectangle(RectangleType.RectangleType_RegularRectangle);
                }
                else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6 + this.randomFactor7)
                {
                    this.InitRectangle(RectangleType.RectangleType_IrregularRectangle);
                }
                else
                {
                    this.InitRectangle(RectangleType.RectangleType_RandomObstacleRectangle);
                }
                int baseIndex;
                Vector2Int basePos;
                List<Vector2Int> freeNeighbours;
                // Picks any room placed so far, chain or branch, and retries until that room has
                // at least one free orthogonal neighbour. Earlier branch rooms can therefore grow
                // branches of their own.
                do
                {
                    baseIndex = UnityEngine.Random.Range(0, this.rectangleMatrix.Count);
                    basePos = this.rectangleMatrix[baseIndex];
                    // neighbours stays unchanged as the reference list while freeNeighbours is
                    // pruned, so removing an entry never shifts the indices being scanned.
                    List<Vector2Int> neighbours = new List<Vector2Int>
                    {
                        basePos + Vector2Int.right,
                        basePos + Vector2Int.up,
                        basePos - Vector2Int.right,
                        basePos - Vector2Int.up
                    };
                    freeNeighbours = new List<Vector2Int>
                    {
                        basePos + Vector2Int.right,
                        basePos + Vector2Int.up,
                        basePos - Vector2Int.right,
                        basePos - Vector2Int.up
                    };
                    // The four neighbours are distinct, so each placed cell can equal at most one
                    // of them and the inner loop stops at the first match; Remove finds the entry
                    // by Vector2Int equality.
                    foreach (Vector2Int occupied in this.rectangleMatrix)
                    {
                        for (int k = 0; k < neighbours.Count; k++)
                        {
                            if (occupied.x == neighbours[k].x && occupied.y == neighbours[k].y)
                            {
                                freeNeighbours.Remove(neighbours[k]);
                                break;
                            }
                        }
                    }
                }
                while (freeNeighbours.Count <= 0);
                // Random pick among the free sides. The chosen cell is claimed at once, so the
                // next search counts it as occupied.
                int freeIndex = UnityEngine.Random.Range(0, freeNeighbours.Count);
                this.rectangleMatrix.Add(freeNeighbours[freeIndex]);
                // The unit offset from the base cell gives the direction code. The new slot start
                // is measured from the base room's slot start, not from the chain head.
                Vector2Int offset = freeNeighbours[freeIndex] - basePos;
                int direction = 0;
                if (offset == Vector2Int.right)
                {
                    this.startPoint = this.startPointList[baseIndex] + Vector3Int.right * (this.maxWidth + this.roomOffset);
                    direction = 0;
                }
                else if (offset == Vector2Int.up)
                {
                    this.startPoint = this.startPointList[baseIndex] + Vector3Int.up * (this.maxHeight + this.roomOffset);
                    direction = 1;
                }
                else if (offset == Vector2Int.left)
                {
                    this.startPoint = this.startPointList[baseIndex] + Vector3Int.right * -(this.maxWidth + this.roomOffset);
                    direction = 2;
                }
                else if (offset == Vector2Int.down)
                {
                    this.startPoint = this.startPointList[baseIndex] + Vector3Int.up * -(this.maxHeight + this.roomOffset);
                    direction = 3;
                }
                // Centred the same way as chain rooms, once the slot start is known.
                this.startPointOffset = this.startPoint + Vector3Int.right * (this.maxWidth - this.width) / 2 + Vector3Int.up * (this.maxHeight - this.height) / 2;
                this.startPointList.Add(this.startPoint);
                if (roll >= 0f && roll < this.randomFactor1)
                {
                    this.GenerateBasicRectangle();
                }
                else if (roll >= this.randomFactor1 && roll < this.randomFactor1 + this.randomFactor2)
                {
                    this.GenerateDefectiveRectangle();
                }
                else if (roll >= this.randomFactor1 + this.randomFactor2 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3)
                {
                    this.GenerateSymmetricalGapRectangle();
                }
                else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4)
                {
                    this.GenerateStaggeredGapRectangle();
                }
                else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5)
                {
                    this.GeneratePlumPileRectangle();
                }
                else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6)
                {
                    this.GenerateRegularRectangle();
                }
                else if (roll >= this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6 && roll < this.randomFactor1 + this.randomFactor2 + this.randomFactor3 + this.randomFactor4 + this.randomFactor5 + this.randomFactor6 + this.randomFactor7)
                {
                    this.GenerateIrregularRectangle();
                }
                else
                {
                    this.GenerateRandomDefaultObstacleRectangle();
                }
                this.GenerateDestructibleObjects();
                this.heightList.Add(this.height);
                this.widthList.Add(this.width);
                this.startPointOffsetList.Add(this.startPointOffset);
                GameObject roomObject = new GameObject("BattleRoom");
                roomObject.transform.SetParent(this.RoomRoot);
                roomObject.transform.localPosition = new Vector2(this.startPointOffset.x + 1, this.startPointOffset.y + 1);
                TilemapNormalRoom tilemapNormalRoom = roomObject.AddComponent<TilemapNormalRoom>();
                // Branch rooms continue the numbering after the chain: the j-th branch room has
                // index initialRoomCount + j, matching its position in every parallel list.
                tilemapNormalRoom.Initialization(initialRoomCount + j, new Vector2(this.width - 4, this.height - 4), new Vector2(this.width - 2, this.height - 2) / 2f);
                this.BattleRooms.Add(tilemapNormalRoom);
                tilemapNormalRoom.tilemapRoomType = TilemapRoomType.TilemapRoomType_Battle;
                this.tilemapRoomTypeList.Add(TilemapRoomType.TilemapRoomType_Battle);
                GameObject maskObject = UnityEngine.Object.Instantiate<GameObject>(this.RoomMask);
                maskObject.transform.SetParent(roomObject.transform, false);
                FxRoomMask roomMask = maskObject.GetComponent<FxRoomMask>();
                roomMask.InitMask(this.width, this.height);
                this.RoomMasks.Add(roomMask);
                // Same corridor formulas as in the chain loop, with baseIndex in place of i-1, so
                // the corridor leaves from the base room's facing edge.
                switch (direction)
                {
                    case 0:
                        this.GenerateConnectedPath(new Vector3Int(this.startPointOffsetList[baseIndex].x + this.widthList[baseIndex], this.startPointList[baseIndex].y + this.maxHeight / 2, 0), Mathf.Abs(this.startPointOffsetList[baseIndex].x - this.startPointOffset.x) - this.widthList[baseIndex], direction);
                        break;
                    case 1:
                        this.GenerateConnectedPath(new Vector3Int(this.startPointList[baseIndex].x + this.maxWidth / 2 - 1, this.startPointOffsetList[baseIndex].y + this.heightList[baseIndex], 0), Mathf.Abs(this.startPointOffsetList[baseIndex].y - this.startPointOffset.y) - this.heightList[baseIndex], direction);
                        break;
                    case 2:
                        this.GenerateConnectedPath(new Vector3Int(this.startPointOffsetList[baseIndex].x - 1, this.startPointList[baseIndex].y + this.maxHeight / 2, 0), Mathf.Abs(this.startPointOffsetList[baseIndex].x - this.startPointOffset.x) - this.width, direction);
                        break;
                    case 3:
                        this.GenerateConnectedPath(new Vector3Int(this.startPointList[baseIndex].x + this.maxWidth / 2 - 1, this.startPointOffsetList[baseIndex].y - 1, 0), Mathf.Abs(this.startPointOffsetList[baseIndex].y - this.startPointOffset.y) - this.height, direction);
                        break;
                }
                // Edge from the base room to the new branch room.
                this.pathMatrix.Add(new Vector2Int(baseIndex, initialRoomCount + j));
                this.roomIndex++;
            }
        }
        // Reserves two empty slots at indices battleRoomCount and battleRoomCount+1. The boss and
        // challenge cases below write their masks into exactly these slots, and other special
        // rooms add no mask.
        this.RoomMasks.Add(null);
        this.RoomMasks.Add(null);
        // One to three extra special rooms, on top of the two that the base list below always
        // holds.
        this.specialRoomCount = UnityEngine.Random.Range(1, 4);
        List<int> specialRoomTypes;
        // Both base lists contain type 4, whose room becomes the spawn room further down; the
        // level count decides whether its partner is type 1 or type 5. With LevelCountPerScene 5,
        // levels 5, 10 and 15 get the first list.
        if (this.CurrentTotalLevel % this.LevelCountPerScene == 0)
        {
            specialRoomTypes = new List<int>
            {
                1,
                4
            };
        }
        else
        {
            specialRoomTypes = new List<int>
            {
                4,
                5
            };
        }
        // The optional types are offered in a fixed order, each with its own chance, and each one
        // taken uses up one extra slot, so earlier types get first claim. With specialRoomCount 2,
        // if 18 and 999 are both taken the count reaches 0, and 17 and 2 are never tried.
        if (this.specialRoomCount > 0 && UnityEngine.Random.Range(0f, 1f) < 0.2f)
        {
            this.specialRoomCount--;
            specialRoomTypes.Add(18);
        }
        if (this.specialRoomCount > 0 && UnityEngine.Random.Range(0f, 1f) < 0.3f)
        {
            this.specialRoomCount--;
            specialRoomTypes.Add(999);
        }
        if (this.specialRoomCount > 0 && UnityEngine.Random.Range(0f, 1f) < 0.2f)
        {
            this.specialRoomCount--;
            specialRoomTypes.Add(17);
        }
        // Type 2 is never offered while CurrentWorld is 1.
        if (this.specialRoomCount > 0 && this.CurrentWorld != 1 && UnityEngine.Random.Range(0f, 1f) < 0.1f)
        {
            this.specialRoomCount--;
            specialRoomTypes.Add(2);
        }
        // Any extra slots still unused go to types 12 to 16; each is offered only while its flag
        // in the saved NpcUnlock array is false.
        if (this.specialRoomCount > 0)
        {
            List<int> npcRoomTypes = new List<int>();
            // The array is loaded from save data through ES3 and read up to index 8, so it must
            // hold at least nine entries.
            bool[] npcUnlock = ES3.Load<bool[]>("NpcUnlock");
            if (!npcUnlock[1])
            {
                npcRoomTypes.Add(12);
            }
            if (!npcUnlock[3])
            {
                npcRoomTypes.Add(13);
            }
            if (!npcUnlock[5])
            {
                npcRoomTypes.Add(14);
            }
            if (!npcUnlock[7])
            {
                npcRoomTypes.Add(15);
            }
            if (!npcUnlock[8])
            {
                npcRoomTypes.Add(16);
            }
            // Draws without replacement: a chosen type is removed, so it cannot repeat. The loop
            // ends early when no candidates remain, which leaves fewer special rooms than
            // specialRoomCount allows.
            for (int i = 0; i < this.specialRoomCount && npcRoomTypes.Count > 0; i++)
            {
                int npcRoomType = npcRoomTypes[UnityEngine.Random.Range(0, npcRoomTypes.Count)];
                specialRoomTypes.Add(npcRoomType);
                npcRoomTypes.Remove(npcRoomType);
            }
        }
        // Finds the list position of type 4. Special room k gets room index battleRoomCount + k,
        // so with base list {1, 4} and 8 battle rooms the spawn room index is 9, and with {4, 5}
        // it is 8. Extras are appended after the base pair, so the position is always 0 or 1.
        int entryIndex = 0;
        for (int specialIndex = 0; specialIndex < specialRoomTypes.Count; specialIndex++)
        {
            if (specialRoomTypes[specialIndex] == 4)
            {
                entryIndex = specialIndex;
                this.InitialSpawnPointIndex = this.battleRoomCount + entryIndex;
                break;
            }
        }
        // Places, sizes, paints and connects each special room in list order; each room's index is
        // battleRoomCount + specialIndex.
        for (int specialIndex = 0; specialIndex < specialRoomTypes.Count; specialIndex++)
        {
            int parentIndex;
            Vector2Int parentPos;
            List<Vector2Int> freeNeighbours;
            do
            {
                // The parent is drawn only from battle rooms, indices 0 to battleRoomCount-1, so
                // special rooms never hang off one another. The free-side test still checks every
                // cell, special rooms included.
                parentIndex = UnityEngine.Random.Range(0, this.battleRoomCount);
                parentPos = this.rectangleMatrix[parentIndex];
                List<Vector2Int> neighbours = new List<Vector2Int>
                {
                    parentPos + Vector2Int.right,
                    parentPos + Vector2Int.up,
                    parentPos - Vector2Int.right,
                    parentPos - Vector2Int.up
                };
                freeNeighbours = new List<Vector2Int>
                {
                    parentPos + Vector2Int.right,
                    parentPos + Vector2Int.up,
                    parentPos - Vector2Int.right,
                    parentPos - Vector2Int.up
                };
                foreach (Vector2Int occupied in this.rectangleMatrix)
                {
                    for (int k = 0; k < neighbours.Count; k++)
                    {
                        if (occupied.x == neighbours[k].x && occupied.y == neighbours[k].y)
                        {
                            freeNeighbours.Remove(neighbours[k]);
                            break;
                        }
                    }
                }
            }
            while (freeNeighbours.Count <= 0);

            int freeIndex = UnityEngine.Random.Range(0, freeNeighbours.Count);
            // The cell is claimed at once, so the next special room sees it as occupied.
            this.rectangleMatrix.Add(freeNeighbours[freeIndex]);
            // The direction code and slot start come from the offset as in the branch loop,
            // measured from the parent's slot start.
            Vector2Int offset = freeNeighbours[freeIndex] - parentPos;
            int direction = 0;
            if (offset == Vector2Int.right)
            {
                this.startPoint = this.startPointList[parentIndex] + Vector3Int.right * (this.maxWidth + this.roomOffset);
                direction = 0;
            }
            else if (offset == Vector2Int.up)
            {
                this.startPoint = this.startPointList[parentIndex] + Vector3Int.up * (this.maxHeight + this.roomOffset);
                direction = 1;
            }
            else if (offset == Vector2Int.left)
            {
                this.startPoint = this.startPointList[parentIndex] + Vector3Int.right * -(this.maxWidth + this.roomOffset);
                direction = 2;
            }
            else if (offset == Vector2Int.down)
            {
                this.startPoint = this.startPointList[parentIndex] + Vector3Int.up * -(this.maxHeight + this.roomOffset);
                direction = 3;
            }
            // Appended at index battleRoomCount + specialIndex, in step with rectangleMatrix.
            this.startPointList.Add(this.startPoint);
            TilemapData tilemapData = null;
            // The list value is cast straight to TilemapRoomType and recorded in the same index
            // order as every other per-room list.
            TilemapRoomType tilemapRoomType = (TilemapRoomType)specialRoomTypes[specialIndex];
            this.tilemapRoomTypeList.Add(tilemapRoomType);
            // The size is settled before startPointOffset is computed, because centring the room
            // in its slot depends on it.
            switch (tilemapRoomType)
            {
                case TilemapRoomType.TilemapRoomType_Boss:
                    // Boss size comes from a fixed table keyed by CurrentScene, covering scenes 0
                    // to 9; several scenes share a size.
                    switch (this.CurrentScene)
                    {
                        case 0:
                        case 5:
                            this.height = 25;
                            this.width = 27;
                            break;
                        case 1:
                        case 7:
                            this.height = 30;
                            this.width = 29;
                            break;
                        case 2:
                            this.height = 26;
                            this.width = 27;
                            break;
                        case 3:
                        case 9:
                            this.height = 25;
                            this.width = 27;
                            break;
                        case 4:
                        case 6:
                            this.height = 26;
                            this.width = 27;
                            break;
                        case 8:
                            this.height = 20;
                            this.width = 27;
                            break;
                    }
                    break;
                case TilemapRoomType.TilemapRoomType_Challenge:
                    // Challenge rooms are always 26 wide and 18 high.
                    this.height = 18;
                    this.width = 26;
                    break;
                case TilemapRoomType.TilemapRoomType_Trap:
                    {
                        // Trap layouts always come from the first tilemapDatas entry, whatever the
                        // scene.
                        Map<int, TilemapData> trapDatas = tilemapDatas[0].trapDatas;
                        // Trap layouts are stored in pairs. The index is an even number from 0 to
                        // 78, plus 0 for a horizontal approach (directions 0 and 2) or 1 for a
                        // vertical one; a draw of 13 entered by a step up gives 26 + 1 = 27. The
                        // chosen layout's own width and height become the room size.
                        int trapIndex = UnityEngine.Random.Range(0, 40) * 2;
                        int orientation;
                        switch (direction)
                        {
                            case 0:
                            case 2:
                                orientation = 0;
                                break;
                            default:
                                orientation = 1;
                                break;
                        }
                        // tilemapData keeps this layout for the painting and trap setup further
                        // down, which reuse it.
                        tilemapData = trapDatas[trapIndex + orientation];
                        this.height = tilemapData.height;
                        this.width = tilemapData.width;
                        break;
                    }
                default:
                    // Every remaining type gets a 15 by 15 room.
                    this.height = (this.width = 15);
                    break;
            }
            // Centred using the size chosen above; every stored layout position is shifted by this
            // value when painted.
            this.startPointOffset = this.startPoint + Vector3Int.right * (this.maxWidth - this.width) / 2 + Vector3Int.up * (this.maxHeight - this.height) / 2;
            this.startPointOffsetList.Add(this.startPointOffset);
            switch (tilemapRoomType)
            {
                case TilemapRoomType.TilemapRoomType_Boss:
                    {
                        // Boss layouts are looked up in the current scene's data, at the index of
                        // the room type in its tilemapRoomTypes list; that list runs parallel to
                        // tilemapDatas.
                        int dataIndex = tilemapDatas[this.CurrentScene].tilemapRoomTypes.IndexOf(tilemapRoomType);
                        tilemapData = tilemapDatas[this.CurrentScene].tilemapDatas[dataIndex];
                        for (int k = 0; k < tilemapData.groundTilebaseId.Length; k++)
                        {
                            // Layout positions are relative to the room's lower-left corner and
                            // are shifted by startPointOffset. Tile ids are 1-based into the
                            // scene's ground palette, so id 3 selects element 2.
                            this.groundTilemap.SetTile(new Vector3Int(tilemapData.groundTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.groundTilemapPos.posY[k] + this.startPointOffset.y, 0), this.groundTilebaseList[this.CurrentScene][tilemapData.groundTilebaseId[k] - 1]);
                        }
                        for (int k = 0; k < tilemapData.groundDecorationTilebaseId.Length; k++)
                        {
                            // Decoration ids index the same scene ground palette as the ground
                            // tiles.
                            this.groundDecorationTilemap.SetTile(new Vector3Int(tilemapData.groundDecorationTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.groundDecorationTilemapPos.posY[k] + this.startPointOffset.y, 0), this.groundTilebaseList[this.CurrentScene][tilemapData.groundDecorationTilebaseId[k] - 1]);
                        }
                        for (int k = 0; k < tilemapData.wallTilemapPos.posX.Length; k++)
                        {
                            // Every wall cell gets the scene's single bottom-wall tile, and every
                            // hole cell below gets the scene's hole tile.
                            this.bottomWallTilemap.SetTile(new Vector3Int(tilemapData.wallTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.wallTilemapPos.posY[k] + this.startPointOffset.y, 0), this.bottomWallTilebase[this.CurrentScene]);
                        }
                        for (int k = 0; k < tilemapData.holeTilemapPos.posX.Length; k++)
                        {
                            this.holesTilemap.SetTile(new Vector3Int(tilemapData.holeTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.holeTilemapPos.posY[k] + this.startPointOffset.y, 0), this.holesTilebase[this.CurrentScene]);
                        }
                        break;
                    }
                case TilemapRoomType.TilemapRoomType_Challenge:
                case TilemapRoomType.TilemapRoomType_Coin:
                case TilemapRoomType.TilemapRoomType_HpExchange:
                case TilemapRoomType.TilemapRoomType_Lottery:
                case TilemapRoomType.TilemapRoomType_Sacrifice:
                case TilemapRoomType.TilemapRoomType_Weapon:
                case TilemapRoomType.TilemapRoomType_HpShop:
                case TilemapRoomType.TilemapRoomType_ArtifactRoom:
                case TilemapRoomType.TilemapRoomType_Skill:
                case TilemapRoomType.TilemapRoomType_ArtifactPool:
                case TilemapRoomType.TilemapRoomType_Skin:
                case TilemapRoomType.TilemapRoomType_Donation:
                case TilemapRoomType.TilemapRoomType_AirDrop:
                    {
                        // These room types share layouts stored in the first tilemapDatas entry,
                        // found by their position in its tilemapRoomTypes list, but they are
                        // painted with the current scene's tiles.
                        int dataIndex = tilemapDatas[0].tilemapRoomTypes.IndexOf(tilemapRoomType);
                        tilemapData = tilemapDatas[0].tilemapDatas[dataIndex];
                        for (int k = 0; k < tilemapData.groundTilebaseId.Length; k++)
                        {
                            this.groundTilemap.SetTile(new Vector3Int(tilemapData.groundTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.groundTilemapPos.posY[k] + this.startPointOffset.y, 0), this.groundTilebaseList[this.CurrentScene][tilemapData.groundTilebaseId[k] - 1]);
                        }
                        for (int k = 0; k < tilemapData.groundDecorationTilebaseId.Length; k++)
                        {
                            this.groundDecorationTilemap.SetTile(new Vector3Int(tilemapData.groundDecorationTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.groundDecorationTilemapPos.posY[k] + this.startPointOffset.y, 0), this.groundTilebaseList[this.CurrentScene][tilemapData.groundDecorationTilebaseId[k] - 1]);
                        }
                        for (int k = 0; k < tilemapData.wallTilemapPos.posX.Length; k++)
                        {
                            this.bottomWallTilemap.SetTile(new Vector3Int(tilemapData.wallTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.wallTilemapPos.posY[k] + this.startPointOffset.y, 0), this.bottomWallTilebase[this.CurrentScene]);
                        }
                        for (int k = 0; k < tilemapData.holeTilemapPos.posX.Length; k++)
                        {
                            this.holesTilemap.SetTile(new Vector3Int(tilemapData.holeTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.holeTilemapPos.posY[k] + this.startPointOffset.y, 0), this.holesTilebase[this.CurrentScene]);
                        }
                        break;
                    }
                case TilemapRoomType.TilemapRoomType_Entry:
                case TilemapRoomType.TilemapRoomType_Exit:
                case TilemapRoomType.TilemapRoomType_Shop:
                case TilemapRoomType.TilemapRoomType_Treasure:
                    // These four types are drawn by GenerateBasicRectangle at the 15 by 15 size
                    // set above, not from stored layouts.
                    this.GenerateBasicRectangle();
                    break;
                case TilemapRoomType.TilemapRoomType_Trap:
                    {
                        // Paints the trap layout picked during sizing; for this type tilemapData
                        // is non-null only because the sizing switch already set it.
                        for (int k = 0; k < tilemapData.groundTilebaseId.Length; k++)
                        {
                            this.groundTilemap.SetTile(new Vector3Int(tilemapData.groundTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.groundTilemapPos.posY[k] + this.startPointOffset.y, 0), this.groundTilebaseList[this.CurrentScene][tilemapData.groundTilebaseId[k] - 1]);
                        }
                        for (int k = 0; k < tilemapData.groundDecorationTilebaseId.Length; k++)
                        {
                            // Unlike the other layouts, decoration ids here index trapTilebase,
                            // not the scene ground palette.
                            this.groundDecorationTilemap.SetTile(new Vector3Int(tilemapData.groundDecorationTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.groundDecorationTilemapPos.posY[k] + this.startPointOffset.y, 0), this.trapTilebase[tilemapData.groundDecorationTilebaseId[k] - 1]);
                        }
                        for (int k = 0; k < tilemapData.wallTilemapPos.posX.Length; k++)
                        {
                            this.bottomWallTilemap.SetTile(new Vector3Int(tilemapData.wallTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.wallTilemapPos.posY[k] + this.startPointOffset.y, 0), this.bottomWallTilebase[this.CurrentScene]);
                        }
                        for (int k = 0; k < tilemapData.holeTilemapPos.posX.Length; k++)
                        {
                            this.holesTilemap.SetTile(new Vector3Int(tilemapData.holeTilemapPos.posX[k] + this.startPointOffset.x, tilemapData.holeTilemapPos.posY[k] + this.startPointOffset.y, 0), this.holesTilebase[this.CurrentScene]);
                        }
                        break;
                    }
            }
            // Size lists are appended after painting. Special rooms are never parents, so the
            // corridor code in this method never reads these entries.
            this.heightList.Add(this.height);
            this.widthList.Add(this.width);
            // Created unnamed; most cases below give it a name.
            GameObject roomObject = new GameObject();
            roomObject.transform.SetParent(this.RoomRoot);
            // Same one-tile inset as battle rooms; the trap case overrides it.
            roomObject.transform.localPosition = new Vector2(this.startPointOffset.x + 1, this.startPointOffset.y + 1);
            TilemapRoom tilemapRoom = null;
            switch (tilemapRoomType)
            {
                case TilemapRoomType.TilemapRoomType_Boss:
                    {
                        tilemapRoom = roomObject.AddComponent<TilemapBossRoom>();
                        // Boss and challenge rooms pass the battle-room sizes, width-4 by
                        // height-4, and both get a room mask.
                        tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 4, this.height - 4), new Vector2(this.width - 2, this.height - 2) / 2f);
                        GameObject maskObject = UnityEngine.Object.Instantiate<GameObject>(this.RoomMask);
                        maskObject.transform.SetParent(roomObject.transform, false);
                        FxRoomMask roomMask = maskObject.GetComponent<FxRoomMask>();
                        roomMask.InitMask(this.width, this.height);
                        // Fills the first slot reserved after the battle rooms.
                        this.RoomMasks[this.battleRoomCount] = roomMask;
                        roomObject.name = "Boss";
                        break;
                    }
                case TilemapRoomType.TilemapRoomType_Challenge:
                    tilemapRoom = roomObject.AddComponent<TilemapChallengeRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 4, this.height - 4), new Vector2(this.width - 2, this.height - 2) / 2f);
                    {
                        GameObject maskObject = UnityEngine.Object.Instantiate<GameObject>(this.RoomMask);
                        maskObject.transform.SetParent(roomObject.transform, false);
                        FxRoomMask roomMask = maskObject.GetComponent<FxRoomMask>();
                        roomMask.InitMask(this.width, this.height);
                        // Fills the second reserved slot.
                        this.RoomMasks[this.battleRoomCount + 1] = roomMask;
                        roomObject.name = "Challenge";
                        break;
                    }
                case TilemapRoomType.TilemapRoomType_Coin:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    // From here on, rooms pass width-2 by height-2 as the first vector; for a 15
                    // by 15 room the two vectors are (13,13) and (6.5,6.5).
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    // The prop goes at the room object's local position plus half of (width-2,
                    // height-2): for a 15 by 15 room with startPointOffset (38,4) that is (39,5) +
                    // (6.5,6.5) = (45.5,11.5). It is parented to PropRoot, not to the room.
                    UnityEngine.Object.Instantiate<GameObject>(this.CoinChest, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot);
                    roomObject.name = "Coin";
                    break;
                case TilemapRoomType.TilemapRoomType_HpExchange:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    // This prop uses the slot centre instead, the slot start plus (maxWidth/2,
                    // maxHeight/2) in whole tiles; with a 30 by 30 slot starting at (36,0) that is
                    // (51,15).
                    UnityEngine.Object.Instantiate<GameObject>(this.HpExchangeProp, this.startPoint + Vector3Int.right * this.maxWidth / 2 + Vector3Int.up * this.maxHeight / 2, Quaternion.identity, this.PropRoot);
                    roomObject.name = "HpExchange";
                    break;
                case TilemapRoomType.TilemapRoomType_Lottery:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.LotteryProp, this.startPoint + Vector3Int.right * this.maxWidth / 2 + Vector3Int.up * this.maxHeight / 2, Quaternion.identity, this.PropRoot);
                    roomObject.name = "Lottery";
                    break;
                case TilemapRoomType.TilemapRoomType_Sacrifice:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.SacrificeProp, this.startPoint + Vector3Int.right * this.maxWidth / 2 + Vector3Int.up * this.maxHeight / 2, Quaternion.identity, this.PropRoot);
                    roomObject.name = "Sscrifice";
                    break;
                case TilemapRoomType.TilemapRoomType_Weapon:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    // GenerateWeaponChest receives the same centre point as the chest props above,
                    // with PropRoot as parent.
                    this.GenerateWeaponChest(roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, this.PropRoot);
                    roomObject.name = "Weapon";
                    break;
                case TilemapRoomType.TilemapRoomType_Treasure:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.ArtifactChest, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot);
                    roomObject.name = "Treasure";
                    break;
                case TilemapRoomType.TilemapRoomType_Entry:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    roomObject.name = "Entry";
                    break;
                case TilemapRoomType.TilemapRoomType_Exit:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    // The portal is placed at the slot centre, like the HpExchange prop.
                    this.GeneratePortal(this.startPoint + Vector3Int.right * this.maxWidth / 2 + Vector3Int.up * this.maxHeight / 2);
                    roomObject.name = "Exit";
                    break;
                case TilemapRoomType.TilemapRoomType_HpShop:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.Npc02Prop, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot);
                    roomObject.name = "Npc02";
                    break;
                case TilemapRoomType.TilemapRoomType_ArtifactRoom:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.Npc04Prop, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot);
                    roomObject.name = "Npc04";
                    break;
                case TilemapRoomType.TilemapRoomType_Skill:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.Npc06Prop, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot);
                    roomObject.name = "Npc06";
                    break;
                case TilemapRoomType.TilemapRoomType_ArtifactPool:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.Npc08Prop, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot);
                    break;
                case TilemapRoomType.TilemapRoomType_Skin:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.Npc09Prop, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot);
                    roomObject.name = "Npc09";
                    break;
                case TilemapRoomType.TilemapRoomType_Donation:
                    {
                        TilemapShopRoom tilemapShopRoom = roomObject.AddComponent<TilemapShopRoom>();
                        tilemapRoom = tilemapShopRoom;
                        tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                        // The PropShop found in the new shop prop's children is handed to the shop
                        // room.
                        tilemapShopRoom.Setup(UnityEngine.Object.Instantiate<GameObject>(this.ShopProp, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot).GetComponentInChildren<PropShop>());
                        roomObject.name = "Shop";
                        break;
                    }
                case TilemapRoomType.TilemapRoomType_AirDrop:
                    tilemapRoom = roomObject.AddComponent<TilemapRoom>();
                    tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width - 2, this.height - 2), new Vector2(this.width - 2, this.height - 2) / 2f);
                    UnityEngine.Object.Instantiate<GameObject>(this.AirDropProp, roomObject.transform.localPosition + new Vector3(this.width - 2, this.height - 2) / 2f, Quaternion.identity, this.PropRoot);
                    roomObject.name = "AirDrop";
                    break;
                case TilemapRoomType.TilemapRoomType_Trap:
                    {
                        // Trap rooms sit exactly at startPointOffset, without the one-tile inset.
                        roomObject.transform.localPosition = new Vector2(this.startPointOffset.x, this.startPointOffset.y);
                        TilemapTrapRoom tilemapTrapRoom = roomObject.AddComponent<TilemapTrapRoom>();
                        tilemapRoom = tilemapTrapRoom;
                        // Trap rooms pass the full width and one extra row; for a 20 by 14 layout
                        // the vectors are (20,15) and (10,7.5).
                        tilemapRoom.Initialization(this.battleRoomCount + specialIndex, new Vector2(this.width, this.height + 1), new Vector2(this.width, this.height + 1) / 2f);
                        for (int t = 0; t < tilemapData.trapDatas.Length; t++)
                        {
                            // Each trap entry picks its prefab by 1-based id and is placed at its
                            // stored position shifted by startPointOffset, with its stored Euler
                            // rotation, as a child of the trap room.
                            GameObject trapObject = UnityEngine.Object.Instantiate<GameObject>(this.Traps[tilemapData.trapDatas[t].id - 1], new Vector3(tilemapData.trapDatas[t].posX + this.startPointOffset.x, tilemapData.trapDatas[t].posY + this.startPointOffset.y), Quaternion.Euler(new Vector3(tilemapData.trapDatas[t].rotX, tilemapData.trapDatas[t].rotY, tilemapData.trapDatas[t].rotZ)), tilemapRoom.transform);
                            // A stored scaleX of zero leaves the prefab's own scale in place; any
                            // other value sets X and Y scale from the entry.
                            if (tilemapData.trapDatas[t].scaleX != 0f)
                            {
                                trapObject.transform.localScale = new Vector3(tilemapData.trapDatas[t].scaleX, tilemapData.trapDatas[t].scaleY);
                            }
                            int id = tilemapData.trapDatas[t].id;
                            // Cases that configure a trap end with continue, which moves on to the
                            // next trap entry. Ids 9 and 10 break out of the switch into the
                            // flame-thrower setup after it. Any other id, 8 for example, gets its
                            // prefab but no configuration and no Setup call.
                            switch (id)
                            {
                                case 1:
                                case 2:
                                    {
                                        TrapSaw trapSaw = trapObject.GetComponent<TrapSaw>();
                                        // Properties are read by fixed position, so each stored
                                        // entry must list them in the order its case expects. For
                                        // ids 1 and 2: index 0 is initTime, 1 the target vector, 2
                                        // the direction, 3 the speed, and 4 and 5 the start and
                                        // finish delays.
                                        trapSaw.initTime = tilemapData.trapDatas[t].trapProperties[0].floatValue;
                                        trapSaw.targetPos.x = tilemapData.trapDatas[t].trapProperties[1].vectorXValue;
                                        trapSaw.targetPos.y = tilemapData.trapDatas[t].trapProperties[1].vectorYValue;
                                        trapSaw.targetPos.z = tilemapData.trapDatas[t].trapProperties[1].vectorZValue;
                                        trapSaw.direction = tilemapData.trapDatas[t].trapProperties[2].trapDirectionValue;
                                        trapSaw.speed = tilemapData.trapDatas[t].trapProperties[3].floatValue;
                                        trapSaw.startDelayTime = tilemapData.trapDatas[t].trapProperties[4].floatValue;
                                        trapSaw.finishDelayTime = tilemapData.trapDatas[t].trapProperties[5].floatValue;
                                        tilemapTrapRoom.Setup(trapSaw);
                                        continue;
                                    }
                                case 3:
                                    {
                                        TrapThorn trapThorn = trapObject.GetComponent<TrapThorn>();
                                        trapThorn.initTime = tilemapData.trapDatas[t].trapProperties[0].floatValue;
                                        trapThorn.stayTime = tilemapData.trapDatas[t].trapProperties[1].floatValue;
                                        trapThorn.delayTime = tilemapData.trapDatas[t].trapProperties[2].floatValue;
                                        tilemapTrapRoom.Setup(trapThorn);
                                        continue;
                                    }
                                case 4:
                                case 5:
                                    {
                                        // Ids 4 and 5 have no initTime, so their list starts with
                                        // the target vector and every later index is one lower
                                        // than for ids 1 and 2.
                                        TrapRoller trapRoller = trapObject.GetComponent<TrapRoller>();
                                        trapRoller.targetPos.x = tilemapData.trapDatas[t].trapProperties[0].vectorXValue;
                                        trapRoller.targetPos.y = tilemapData.trapDatas[t].trapProperties[0].vectorYValue;
                                        trapRoller.targetPos.z = tilemapData.trapDatas[t].trapProperties[0].vectorZValue;
                                        trapRoller.direction = tilemapData.trapDatas[t].trapProperties[1].trapDirectionValue;
                                        trapRoller.speed = tilemapData.trapDatas[t].trapProperties[2].floatValue;
                                        trapRoller.startDelayTime = tilemapData.trapDatas[t].trapProperties[3].floatValue;
                                        trapRoller.finishDelayTime = tilemapData.trapDatas[t].trapProperties[4].floatValue;
                                        tilemapTrapRoom.Setup(trapRoller);
                                        continue;
                                    }
                                case 6:
                                    {
                                        // Id 6 needs thirteen stored properties, indices 0 to 12.
                                        TrapLaser trapLaser = trapObject.GetComponent<TrapLaser>();
                                        trapLaser.initTime = tilemapData.trapDatas[t].trapProperties[0].floatValue;
                                        trapLaser.targetPos.x = tilemapData.trapDatas[t].trapProperties[1].vectorXValue;
                                        trapLaser.targetPos.y = tilemapData.trapDatas[t].trapProperties[1].vectorYValue;
                                        trapLaser.targetPos.z = tilemapData.trapDatas[t].trapProperties[1].vectorZValue;
                                        trapLaser.direction = tilemapData.trapDatas[t].trapProperties[2].trapDirectionValue;
                                        trapLaser.speed = tilemapData.trapDatas[t].trapProperties[3].floatValue;
                                        trapLaser.startDelayTime = tilemapData.trapDatas[t].trapProperties[4].floatValue;
                                        trapLaser.finishDelayTime = tilemapData.trapDatas[t].trapProperties[5].floatValue;
                                        trapLaser.lastingTime = tilemapData.trapDatas[t].trapProperties[6].floatValue;
                                        trapLaser.waitTime = tilemapData.trapDatas[t].trapProperties[7].floatValue;
                                        trapLaser.operationMode = tilemapData.trapDatas[t].trapProperties[8].trapLaserOperationModeValue;
                                        trapLaser.topMuzzle = tilemapData.trapDatas[t].trapProperties[9].boolValue;
                                        trapLaser.rightMuzzle = tilemapData.trapDatas[t].trapProperties[10].boolValue;
                                        trapLaser.bottomMuzzle = tilemapData.trapDatas[t].trapProperties[11].boolValue;
                                        trapLaser.leftMuzzle = tilemapData.trapDatas[t].trapProperties[12].boolValue;
                                        tilemapTrapRoom.Setup(trapLaser);
                                        continue;
                                    }
                                case 7:
                                    {
                                        // Id 7 needs five properties, indices 0 to 4.
                                        TrapWindmill trapWindmill = trapObject.GetComponent<TrapWindmill>();
                                        trapWindmill.speed = tilemapData.trapDatas[t].trapProperties[0].floatValue;
                                        trapWindmill.lastingTime = tilemapData.trapDatas[t].trapProperties[1].floatValue;
                                        trapWindmill.waitTime = tilemapData.trapDatas[t].trapProperties[2].floatValue;
                                        trapWindmill.forward = tilemapData.trapDatas[t].trapProperties[3].boolValue;
                                        trapWindmill.reverse = tilemapData.trapDatas[t].trapProperties[4].boolValue;
                                        tilemapTrapRoom.Setup(trapWindmill);
                                        continue;
                                    }
                                // The break hands ids 9 and 10 to the shared flame-thrower setup
                                // after the switch.
                                case 9:
                                case 10:
                                    break;
                                default:
                                    continue;
                            }
                            // The flame thrower reads four float properties, indices 0 to 3.
                            TrapFlameThrower trapFlameThrower = trapObject.GetComponent<TrapFlameThrower>();
                            trapFlameThrower.initTime = tilemapData.trapDatas[t].trapProperties[0].floatValue;
                            trapFlameThrower.length = tilemapData.trapDatas[t].trapProperties[1].floatValue;
                            trapFlameThrower.lastingTime = tilemapData.trapDatas[t].trapProperties[2].floatValue;
                            trapFlameThrower.waitTime = tilemapData.trapDatas[t].trapProperties[3].floatValue;
                            tilemapTrapRoom.Setup(trapFlameThrower);
                        }
                        // Pillars and treasure points are parented to the trap room, not to
                        // PropRoot.
                        for (int k = 0; k < tilemapData.pillarPos.posX.Length; k++)
                        {
                            UnityEngine.Object.Instantiate<GameObject>(this.Pillar, new Vector3(tilemapData.pillarPos.posX[k] + this.startPointOffset.x, tilemapData.pillarPos.posY[k] + this.startPointOffset.y), Quaternion.identity, tilemapRoom.transform);
                        }
                        for (int k = 0; k < tilemapData.treasurePos.posX.Length; k++)
                        {
                            // A marker named TreasurePoint1, TreasurePoint2 and so on is created
                            // at every stored treasure position.
                            new GameObject("TreasurePoint" + (k + 1).ToString())
                            {
                                transform =
                                {
                                    parent = tilemapRoom.transform,
                                    position = new Vector3(tilemapData.treasurePos.posX[k] + this.startPointOffset.x, tilemapData.treasurePos.posY[k] + this.startPointOffset.y)
                                }
                            };
                        }
                        // The chest kind is 1, 2 or 3 with equal chance: coin chest, artifact
                        // chest or weapon chest.
                        int chestType = UnityEngine.Random.Range(1, 4);
                        // Directions 0 and 1 use treasure position 0, and directions 2 and 3 use
                        // position 1. A horizontal layout can be entered by direction 0 or 2, and
                        // a vertical one by 1 or 3, so every trap layout needs at least two
                        // treasure positions.
                        int treasureIndex = (direction == 0 || direction == 1) ? 0 : 1;
                        switch (chestType)
                        {
                            case 1:
                                UnityEngine.Object.Instantiate<GameObject>(this.CoinChest, new Vector3(tilemapData.treasurePos.posX[treasureIndex] + this.startPointOffset.x, tilemapData.treasurePos.posY[treasureIndex] + this.startPointOffset.y), Quaternion.identity, tilemapRoom.transform);
                                break;
                            case 2:
                                UnityEngine.Object.Instantiate<GameObject>(this.ArtifactChest, new Vector3(tilemapData.treasurePos.posX[treasureIndex] + this.startPointOffset.x, tilemapData.treasurePos.posY[treasureIndex] + this.startPointOffset.y), Quaternion.identity, tilemapRoom.transform);
                                break;
                            case 3:
                                this.GenerateWeaponChest(new Vector3(tilemapData.treasurePos.posX[treasureIndex] + this.startPointOffset.x, tilemapData.treasurePos.posY[treasureIndex] + this.startPointOffset.y), tilemapRoom.transform);
                                break;
                        }
                        // The Safe objects are optional; a layout whose safePos.posX array is null
                        // gets none.
                        if (tilemapData.safePos.posX != null)
                        {
                            for (int k = 0; k < tilemapData.safePos.posX.Length; k++)
                            {
                                GameObject safeObject = new GameObject("Safe" + (k + 1).ToString())
                                {
                                    transform =
                                    {
                                        parent = tilemapRoom.transform,
                                        position = new Vector3(tilemapData.safePos.posX[k] + this.startPointOffset.x, tilemapData.safePos.posY[k] + this.startPointOffset.y)
                                    }
                                };
                                // Each gets a BoxCollider2D sized from the matching safeSize
                                // entries and is moved to the TrapSafe layer.
                                safeObject.AddComponent<BoxCollider2D>().size = new Vector3(tilemapData.safeSize.posX[k], tilemapData.safeSize.posY[k]);
                                safeObject.layer = LayerMask.NameToLayer("TrapSafe");
                            }
                        }
                        roomObject.name = "Trap";
                        break;
                    }
                case TilemapRoomType.TilemapRoomType_Shop:
                    break;
            }
            tilemapRoom.tilemapRoomType = tilemapRoomType;
            // Among special rooms, only the room at entryIndex, the type-4 room, gets destructible
            // objects, and isStartPoint is set before that call. InitialSpawnPoint moves to that
            // room's slot centre, matching the InitialSpawnPointIndex set earlier.
            if (entryIndex == specialIndex)
            {
                this.isStartPoint = true;
                this.GenerateDestructibleObjects();
                this.InitialSpawnPoint.transform.position = this.startPoint + Vector3Int.right * this.maxWidth / 2 + Vector3Int.up * this.maxHeight / 2;
            }
            // Corridor from the parent battle room, using the same formulas as the branch loop.
            switch (direction)
            {
                case 0:
                    this.GenerateConnectedPath(new Vector3Int(this.startPointOffsetList[parentIndex].x + this.widthList[parentIndex], this.startPointList[parentIndex].y + this.maxHeight / 2, 0), Mathf.Abs(this.startPointOffsetList[parentIndex].x - this.startPointOffset.x) - this.widthList[parentIndex], direction);
                    break;
                case 1:
                    this.GenerateConnectedPath(new Vector3Int(this.startPointList[parentIndex].x + this.maxWidth / 2 - 1, this.startPointOffsetList[parentIndex].y + this.heightList[parentIndex], 0), Mathf.Abs(this.startPointOffsetList[parentIndex].y - this.startPointOffset.y) - this.heightList[parentIndex], direction);
                    break;
                case 2:
                    this.GenerateConnectedPath(new Vector3Int(this.startPointOffsetList[parentIndex].x - 1, this.startPointList[parentIndex].y + this.maxHeight / 2, 0), Mathf.Abs(this.startPointOffsetList[parentIndex].x - this.startPointOffset.x) - this.width, direction);
                    break;
                case 3:
                    this.GenerateConnectedPath(new Vector3Int(this.startPointList[parentIndex].x + this.maxWidth / 2 - 1, this.startPointOffsetList[parentIndex].y - 1, 0), Mathf.Abs(this.startPointOffsetList[parentIndex].y - this.startPointOffset.y) - this.height, direction);
                    break;
            }
            // Edge from the parent battle room to this special room's index.
            this.pathMatrix.Add(new Vector2Int(parentIndex, this.battleRoomCount + specialIndex));
        }
        // These passes run only after every room and corridor is in place.
        this.GenerateDoors();
        this.GenerateTopWallAndDecoration();
        // GenerateShadows runs as a coroutine, so any work after its first yield continues over
        // later frames, after this method has returned.
        base.StartCoroutine(this.GenerateShadows());
    }
}

/*
 * Fills a generated room with breakable props and decorations, and carves corridors between rooms
 * that sit next to each other in the room grid. GenerateDestructibleObjects reads the current
 * room's size, offset and flags (roomIndex, startPointOffset, isStartPoint, isEmptyRoom). It
 * places props only on ground cells with no wall, hole or special-terrain tile, then scatters
 * decorations at points that CheckPoint accepts. GenerateAdditionalConnectedPath scans
 * rectangleMatrix for adjacent room pairs and calls GenerateConnectedPath for each one it chooses.
 * It records each built pair in pathMatrix so the same pair is not joined twice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using System;
using DG.Tweening;
using MoreMountains.Tools;
using Pathfinding;
using Random = UnityEngine.Random;
public partial class TilemapManager :
MMSingleton<TilemapManager>,
MMEventListener<MMGameEvent>,
MMEventListener<MMSaveGameEvent>
{
	/// <summary>
	/// Places props for the current room in two stages: an optional destructible-object layout,
	/// then a decoration count that depends on room size and on whether that layout ran.
	/// </summary>
	public void GenerateDestructibleObjects()
	{
		// Example with minWidth*minHeight = 100 and decorationObjectsFactor = 30: the thresholds
		// are 110 and 120, so a room of 105 cells gives 2, 115 gives 3 and 130 gives 4. This value
		// is later the exclusive upper bound of Random.Range.
		int roomSpace = width * height;
		int minRoomSpace = minWidth * minHeight;
		int difficultyVale =
			roomSpace
			< minRoomSpace + decorationObjectsFactor / 3 ? 2
			:
			roomSpace
			< minRoomSpace + (decorationObjectsFactor * 2) / 3 ? 3
			:
			4;

		// Using sculpture
		if (Random.Range(0, 100) < destructibleObjectsRatio)
		{
			// point is reused as a scratch cell. originPointList holds every cell already taken,
			// so later shapes in the same call skip cells that are already used.
			Vector3Int point;
			List<Vector3Int> originPointList = new List<Vector3Int>();
			// Random.Range with ints excludes its maximum, so this is 1 or 2.
			int chosenCase = Random.Range(1, 3);
			switch (chosenCase)
			{
				case 1:
					{
						// Makes 1 to 5 rectangular clusters. Their cells all collect in
						// originPointList, and objects are spawned only after every cluster has
						// been built and trimmed.
						int siculptureCount
							= Random.Range(1, 6);
						for (int i = 0; i < siculptureCount; ++i)
						{
							// The draw is between b and 2b, excluding 2b, where b =
							// round(((height-6)/6)^2). With height 18, b = 4 and the value is 4 to
							// 7. With height 12 or less, b rounds to 0 and the result is 0.
							int heightMaxRange
								= Random.Range(Mathf.RoundToInt(Mathf.Pow((height - 6) / 6f, 2)),
								Mathf.RoundToInt(Mathf.Pow((height - 6) / 6f, 2)) * 2);
							int irregularHeight = 0;
							int irregularWidth = 0;
							// Takes the size from the first entry whose threshold the value
							// reaches, so list order decides the match. If no entry matches, both
							// sizes stay 0 and this cluster adds no cells.
							for (int j = 0; j < irregularAreaList.Count; ++j)
							{
								if (heightMaxRange >= irregularAreaList[j])
								{
									irregularHeight = irregularHeightList[j];
									irregularWidth = irregularWidthList[j];
									break;
								}
							}

							// Local coordinates are kept 3 cells inside the room on every side.
							// startPointOffset is added later to reach tilemap coordinates.
							Vector3Int startPosition
							= new Vector3Int(Random.Range(3, width - 3),
											 Random.Range(3, height - 3), 0);

							// Lists each diagonal direction in which the full rectangle still ends
							// more than 3 cells from the far edges. One of these is picked at
							// random, so the rectangle grows away from the start cell.
							List<int> directionX = new List<int>();
							List<int> directionY = new List<int>();
							if (startPosition.x + irregularWidth < width - 3
								&& startPosition.y + irregularHeight < height - 3)
							{
								directionX.Add(1);
								directionY.Add(1);
							}
							if (startPosition.x + irregularWidth < width - 3
								&& startPosition.y - irregularHeight >= 3)
							{
								directionX.Add(1);
								directionY.Add(-1);
							}
							if (startPosition.x - irregularWidth >= 3
								&& startPosition.y + irregularHeight < height - 3)
							{
								directionX.Add(-1);
								directionY.Add(1);
							}
							if (startPosition.x - irregularWidth >= 3
								&& startPosition.y - irregularHeight >= 3)
							{
								directionX.Add(-1);
								directionY.Add(-1);
							}
							int randomIndex = Random.Range(0, directionX.Count);
							int currDirX = directionX[randomIndex];
							int currDirY = directionY[randomIndex];

							// Walks every cell of the rectangle. k runs along x and l runs along
							// y, each scaled by the chosen direction sign.
							for (int k = 0; k < irregularWidth; ++k)
							{
								for (int l = 0; l < irregularHeight; ++l)
								{
									bool isDuplicated = false;
									point = startPosition + new Vector3Int(k * currDirX, l * currDirY, 0)
										+ startPointOffset;
									for (int m = 0; m < originPointList.Count; ++m)
									{
										if (originPointList[m].x == point.x
											&& originPointList[m].y == point.y)
										{
											isDuplicated = true;
											break;
										}
									}
									// A cell is kept only if it is not already taken and has
									// ground with no bottom wall, hole or special-terrain tile. A
									// missing tile counts as false here.
									if (!isDuplicated
									&& !bottomWallTilemap.GetTile(point)
									&& !holesTilemap.GetTile(point)
									&& !specialTerrainTilemap.GetTile(point)
									&& groundTilemap.GetTile(point))
									{
										originPointList.Add(point);
									}
								}
							}

							// indexOffset is the exclusive upper bound for how many cells to cut
							// from one edge: 4 allows 1 to 3 cuts, 3 allows 1 or 2.
							const int minBranchIndexValue = 3;
							int indexOffset = 4;
							if (heightMaxRange >= 15)
							{
								indexOffset = 4;
							}
							else if (heightMaxRange >= 10)
							{
								indexOffset = 3;
							}
							else
							{
								indexOffset = minBranchIndexValue;
							}
							// The test below uses <=, so the real chance per edge is 51% for large
							// clusters and 31% otherwise.
							int breakingbranchProbability = heightMaxRange >= 15 ? 50
								: 30;

							List<int> colList = new List<int>();
							List<int> rowList = new List<int>();
							List<int> valueList = new List<int>();
							// Trims the row at l = 0. The next three blocks do the same for the
							// last row, the first column and the last column.
							if (Random.Range(0, 100) <= breakingbranchProbability)
							{
								colList.Clear();
								valueList.Clear();
								for (int k = 0; k < irregularWidth; ++k)
								{
									colList.Add(k);
								}
								int count = Random.Range(1, indexOffset);
								while (count > 0)
								{
									// Each pick draws a number below colList.Count, records it as
									// a column offset, then removes that value from colList.
									int valNum = Random.Range(0, colList.Count);
									valueList.Add(valNum);
									colList.Remove(valNum);
									count--;
								}
								for (int p = 0; p < valueList.Count; ++p)
								{
									point = startPosition + new Vector3Int(valueList[p] * currDirX, 0, 0)
										+ startPointOffset;
									// Remove takes out the first matching cell in the shared list,
									// which can be a cell placed by an earlier cluster. If no cell
									// matches, nothing changes.
									originPointList.Remove(point);
								}
							}
							// Same trim as above, applied to the far row at l = irregularHeight -
							// 1.
							if (Random.Range(0, 100) <= breakingbranchProbability)
							{
								colList.Clear();
								valueList.Clear();
								for (int k = 0; k < irregularWidth; ++k)
								{
									colList.Add(k);
								}
								int count = Random.Range(1, indexOffset);
								while (count > 0)
								{
									int valNum = Random.Range(0, colList.Count);
									valueList.Add(valNum);
									colList.Remove(valNum);
									count--;
								}
								for (int p = 0; p < valueList.Count; ++p)
								{
									point = startPosition + new Vector3Int(valueList[p] * currDirX, (irregularHeight - 1) * currDirY, 0)
										+ startPointOffset;
									originPointList.Remove(point);
								}
							}
							// Trims the column at k = 0, drawing row offsets from rowList instead.
							if (Random.Range(0, 100) <= breakingbranchProbability)
							{
								rowList.Clear();
								valueList.Clear();
								for (int k = 0; k < irregularHeight; ++k)
								{
									rowList.Add(k);
								}
								int count = Random.Range(1, indexOffset);
								while (count > 0)
								{
									int valNum = Random.Range(0, rowList.Count);
									valueList.Add(valNum);
									rowList.Remove(valNum);
									count--;
								}
								for (int p = 0; p < valueList.Count; ++p)
								{
									point = startPosition + new Vector3Int(0, valueList[p] * currDirY, 0)
										+ startPointOffset;
									originPointList.Remove(point);
								}
							}
							// Trims the far column at k = irregularWidth - 1.
							if (Random.Range(0, 100) <= breakingbranchProbability)
							{
								rowList.Clear();
								valueList.Clear();
								for (int k = 0; k < irregularHeight; ++k)
								{
									rowList.Add(k);
								}
								int count = Random.Range(1, indexOffset);
								while (count > 0)
								{
									int valNum = Random.Range(0, rowList.Count);
									valueList.Add(valNum);
									rowList.Remove(valNum);
									count--;
								}
								for (int p = 0; p < valueList.Count; ++p)
								{
									point = startPosition + new Vector3Int((irregularWidth - 1) * currDirX, valueList[p] * currDirY, 0)
										+ startPointOffset;
									originPointList.Remove(point);
								}
							}
						}

						// Appear objects
						for (int i = 0; i < originPointList.Count; ++i)
						{
							// Each prefab is centred at x + 0.5, raised 0.25 inside its cell,
							// parented under DestructibleObjectRoot and tracked per room in
							// DestructibleObjects.
							DestructibleObjects[roomIndex].Add(
							GameObject.Instantiate(
							DestructibleObject[CurrentScene],
							originPointList[i] + new Vector3(0.5f, 0.25f),
							Quaternion.identity,
							DestructibleObjectRoot)
							.transform);

						}
					}
					break;
				case 2:
					{
						// Builds 2 to 7 short lines or blocks. Each is spawned right away instead
						// of collected first.
						int countLine = Random.Range(2, 8);
						// The two arrays are paired by index, so every shape covers 6 cells: 1x6,
						// 2x3, 3x2 or 6x1.
						int[] lengthList = { 1, 2, 3, 6 };
						int[] widthList = { 6, 3, 2, 1 };
						for (int i = 0; i < countLine; ++i)
						{
							int randomIndex = Random.Range(0, lengthList.Length);
							int currLength = lengthList[randomIndex];
							int currWidth = widthList[randomIndex];

							// This layout keeps only a 1-cell margin from the room edges, not the
							// 3 cells used by the clusters.
							Vector3Int startLinePoint = new Vector3Int(Random.Range(1, width - 1),
											 Random.Range(1, height - 1), 0);
							List<int> directionX = new List<int>();
							List<int> directionY = new List<int>();
							if (startLinePoint.x + currWidth < width - 1
								&& startLinePoint.y + currLength < height - 1)
							{
								directionX.Add(1);
								directionY.Add(1);
							}
							if (startLinePoint.x + currWidth < width - 1
								&& startLinePoint.y - currLength >= 1)
							{
								directionX.Add(1);
								directionY.Add(-1);
							}
							if (startLinePoint.x - currWidth >= 1
								&& startLinePoint.y + currLength < height - 1)
							{
								directionX.Add(-1);
								directionY.Add(1);
							}
							if (startLinePoint.x - currWidth >= 1
								&& startLinePoint.y - currLength >= 1)
							{
								directionX.Add(-1);
								directionY.Add(-1);
							}
							int directionIndex = Random.Range(0, directionX.Count);
							int currDirX = directionX[directionIndex];
							int currDirY = directionY[directionIndex];

							// The counter advances for every visited cell, including rejected
							// ones, but stops once it equals randomBreakIndex. After that every
							// remaining cell is skipped. With randomBreakIndex 3, only the first
							// three cells in k-then-l order are tried; with 0, none are.
							int randomBreakIndex = Random.Range(0, 6);
							int currentEmptyIndex = 0;
							for (int k = 0; k < currWidth; ++k)
							{
								for (int l = 0; l < currLength; ++l)
								{
									if (currentEmptyIndex != randomBreakIndex)
									{
										bool isDuplicated = false;
										point = startLinePoint + new Vector3Int(k * currDirX, l * currDirY, 0)
											+ startPointOffset;
										for (int m = 0; m < originPointList.Count; ++m)
										{
											if (originPointList[m].x == point.x
												&& originPointList[m].y == point.y)
											{
												isDuplicated = true;
												break;
											}
										}
										if (!isDuplicated
										&& !bottomWallTilemap.GetTile(point)
										&& !holesTilemap.GetTile(point)
										&& !specialTerrainTilemap.GetTile(point)
										&& groundTilemap.GetTile(point))
										{
											// Spawns immediately and then marks the cell as taken,
											// so a later line cannot stack on it.
											DestructibleObjects[roomIndex].Add(
											GameObject.Instantiate(
											DestructibleObject[CurrentScene],
											point + new Vector3(0.5f, 0.25f),
											Quaternion.identity,
											DestructibleObjectRoot)
											.transform);

											originPointList.Add(point);
										}
										currentEmptyIndex++;
									}
								}
							}
						}
					}
					break;
			}
			// Set whenever the layout branch ran, even if every cell was rejected and nothing
			// spawned.
			haveDecoration = true;
		}
		else
		{
			haveDecoration = false;
		}

		// Decoration count: 1 or 2 for the start room; an even count for empty rooms; otherwise a
		// draw biased by whether destructibles were placed.
		int spawnDecorationCount;
		bool chooseSameDecorationObject = false;
		int spawnIndex = 0;
		if (isStartPoint)
		{
			spawnDecorationCount = Random.Range(1, 3);
		}
		else if (isEmptyRoom)
		{
			// Gives 2 when difficulty is 2, 2 or 4 when it is 3, and 2, 4 or 6 when it is 4.
			spawnDecorationCount = Random.Range(1, difficultyVale)
				* 2;
			// There is a 35% chance that every decoration in an empty room uses the one prefab at
			// spawnIndex.
			chooseSameDecorationObject = Random.Range(0, 100) < 35;
			spawnIndex = Random.Range(0, DecorationObjectList[CurrentScene].Length);
		}
		else
		{
			if (haveDecoration)
			{
				// Redrawing only nonzero results pushes the count toward 0. With difficulty 3, 0
				// comes up 5/9 of the time.
				spawnDecorationCount = Random.Range(0, difficultyVale);
				if (spawnDecorationCount != 0)
					spawnDecorationCount = Random.Range(0, difficultyVale);
			}
			else
			{
				// Redrawing only a zero result pulls the count away from 0. With difficulty 3, 0
				// comes up 1/9 of the time.
				spawnDecorationCount = Random.Range(0, difficultyVale);
				if (spawnDecorationCount == 0)
					spawnDecorationCount = Random.Range(0, difficultyVale);
			}
		}
		for (int i = 0; i < spawnDecorationCount; ++i)
		{
			// Draws a cell at least 2 tiles inside the room and keeps redrawing until CheckPoint
			// accepts it for this room.
			Vector3Int randomPoint =
			new Vector3Int(Random.Range(startPointOffset.x + 2, startPointOffset.x + width - 2),
							Random.Range(startPointOffset.y + 2, startPointOffset.y + height - 2),
							0);
			while (!CheckPoint(roomIndex, randomPoint))
			{
				randomPoint =
				new Vector3Int(Random.Range(startPointOffset.x + 2, startPointOffset.x + width - 2),
							   Random.Range(startPointOffset.y + 2, startPointOffset.y + height - 2),
							   0);
			}

			// Decorations go at the raw cell corner with no half-cell offset. They are parented
			// under DestructibleObjectRoot but are not added to DestructibleObjects.
			Instantiate(
							DecorationObjectList[CurrentScene][
								chooseSameDecorationObject ? spawnIndex
																: Random.Range(0, DecorationObjectList[CurrentScene].Length)
							],
							randomPoint,
							Quaternion.identity,
							DestructibleObjectRoot);
		}
	}

	/// <summary>
	/// Carves a corridor of length cells from start: 0 is right, 1 up, 2 left, 3 down. It is 4
	/// ground tiles wide with a bottom-wall tile on each side. A TilemapPath object is placed over
	/// it and added to Paths.
	/// </summary>
	public void GenerateConnectedPath(Vector3Int start, int length, int direction)
	{
		// The object is created before the switch. For a direction outside 0 to 3, no tiles are
		// set and the object is still added to Paths without Initialization.
		GameObject path = new GameObject("Path");
		path.transform.SetParent(RoomRoot);
		TilemapPath tilemapPath = path.AddComponent<TilemapPath>();
		switch (direction)
		{
			case 0:
				// For each column x = start.x + i: wall at y+2, ground from y+1 down to y-2, and
				// wall at y-3.
				for (int i = 0; i < length; ++i)
				{
					bottomWallTilemap.SetTile(start + Vector3Int.right * i + Vector3Int.up * 2
					, bottomWallTilebase[CurrentScene]);
					groundTilemap.SetTile(start + Vector3Int.right * i + Vector3Int.up
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.right * i
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.right * i + Vector3Int.down
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.right * i + Vector3Int.down * 2
						, groundTilebaseList[CurrentScene][0]);
					bottomWallTilemap.SetTile(start + Vector3Int.right * i + Vector3Int.down * 3
					, bottomWallTilebase[CurrentScene]);
				}
				// Opens the column just before the corridor by clearing any bottom wall on the
				// four ground rows and laying ground there, so the corridor meets the room it
				// leaves.
				bottomWallTilemap.SetTile(start + Vector3Int.left + Vector3Int.up
				, null);
				groundTilemap.SetTile(start + Vector3Int.left + Vector3Int.up
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.left
				, null);
				groundTilemap.SetTile(start + Vector3Int.left
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.left + Vector3Int.down
				, null);
				groundTilemap.SetTile(start + Vector3Int.left + Vector3Int.down
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.left + Vector3Int.down * 2
				, null);
				groundTilemap.SetTile(start + Vector3Int.left + Vector3Int.down * 2
					, groundTilebaseList[CurrentScene][0]);

				// Opens the column just past the last corridor cell in the same way, joining the
				// room at the far end.
				bottomWallTilemap.SetTile(start + Vector3Int.right * length + Vector3Int.up
				, null);
				groundTilemap.SetTile(start + Vector3Int.right * length + Vector3Int.up
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.right * length
				, null);
				groundTilemap.SetTile(start + Vector3Int.right * length
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.right * length + Vector3Int.down
				, null);
				groundTilemap.SetTile(start + Vector3Int.right * length + Vector3Int.down
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.right * length + Vector3Int.down * 2
				, null);
				groundTilemap.SetTile(start + Vector3Int.right * length + Vector3Int.down * 2
					, groundTilebaseList[CurrentScene][0]);
				// The object sits at the corridor's first column and its y-1 row. Size (length, 4)
				// and centre (length/2, 1) are given relative to that corner.
				tilemapPath.transform.localPosition = new Vector2(start.x, start.y - 1);
				// The first argument is pathMatrix.Count at the time of the call.
				// GenerateAdditionalConnectedPath adds the pair right after this call, so the
				// value equals that pair's index in pathMatrix.
				tilemapPath.Initialization(pathMatrix.Count, new Vector2(length, 4), new Vector2(length / 2f, 1f));
				break;
			// Vertical version: for each row y = start.y + i, wall at x-2, ground from x-1 to x+2,
			// and wall at x+3. The ends opened are row y-1 and row y+length.
			case 1:
				for (int i = 0; i < length; ++i)
				{
					bottomWallTilemap.SetTile(start + Vector3Int.up * i + Vector3Int.left * 2
					, bottomWallTilebase[CurrentScene]);
					groundTilemap.SetTile(start + Vector3Int.up * i + Vector3Int.left
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.up * i
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.up * i + Vector3Int.right
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.up * i + Vector3Int.right * 2
						, groundTilebaseList[CurrentScene][0]);
					bottomWallTilemap.SetTile(start + Vector3Int.up * i + Vector3Int.right * 3
					, bottomWallTilebase[CurrentScene]);
				}
				bottomWallTilemap.SetTile(start + Vector3Int.down + Vector3Int.left
				, null);
				groundTilemap.SetTile(start + Vector3Int.down + Vector3Int.left
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.down
				, null);
				groundTilemap.SetTile(start + Vector3Int.down
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.down + Vector3Int.right
				, null);
				groundTilemap.SetTile(start + Vector3Int.down + Vector3Int.right
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.down + Vector3Int.right * 2
				, null);
				groundTilemap.SetTile(start + Vector3Int.down + Vector3Int.right * 2
					, groundTilebaseList[CurrentScene][0]);

				bottomWallTilemap.SetTile(start + Vector3Int.up * length + Vector3Int.left
				, null);
				groundTilemap.SetTile(start + Vector3Int.up * length + Vector3Int.left
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.up * length
				, null);
				groundTilemap.SetTile(start + Vector3Int.up * length
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.up * length + Vector3Int.right
				, null);
				groundTilemap.SetTile(start + Vector3Int.up * length + Vector3Int.right
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.up * length + Vector3Int.right * 2
				, null);
				groundTilemap.SetTile(start + Vector3Int.up * length + Vector3Int.right * 2
					, groundTilebaseList[CurrentScene][0]);
				tilemapPath.transform.localPosition = new Vector2(start.x, start.y);
				// Here the footprint is (4, length) with its centre (1, length/2) up from the
				// start corner.
				tilemapPath.Initialization(pathMatrix.Count, new Vector2(4, length), new Vector2(1f, length / 2f));
				break;
			// Mirror of case 0, growing toward negative x. The openings are at column start.x+1
			// and column start.x-length.
			case 2:
				for (int i = 0; i < length; ++i)
				{
					bottomWallTilemap.SetTile(start + Vector3Int.left * i + Vector3Int.up * 2
					, bottomWallTilebase[CurrentScene]);
					groundTilemap.SetTile(start + Vector3Int.left * i + Vector3Int.up
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.left * i
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.left * i + Vector3Int.down
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.left * i + Vector3Int.down * 2
						, groundTilebaseList[CurrentScene][0]);
					bottomWallTilemap.SetTile(start + Vector3Int.left * i + Vector3Int.down * 3
					, bottomWallTilebase[CurrentScene]);
				}
				bottomWallTilemap.SetTile(start + Vector3Int.right + Vector3Int.up
				, null);
				groundTilemap.SetTile(start + Vector3Int.right + Vector3Int.up
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.right
				, null);
				groundTilemap.SetTile(start + Vector3Int.right
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.right + Vector3Int.down
				, null);
				groundTilemap.SetTile(start + Vector3Int.right + Vector3Int.down
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.right + Vector3Int.down * 2
				, null);
				groundTilemap.SetTile(start + Vector3Int.right + Vector3Int.down * 2
					, groundTilebaseList[CurrentScene][0]);

				bottomWallTilemap.SetTile(start + Vector3Int.left * length + Vector3Int.up
				, null);
				groundTilemap.SetTile(start + Vector3Int.left * length + Vector3Int.up
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.left * length
				, null);
				groundTilemap.SetTile(start + Vector3Int.left * length
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.left * length + Vector3Int.down
				, null);
				groundTilemap.SetTile(start + Vector3Int.left * length + Vector3Int.down
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.left * length + Vector3Int.down * 2
				, null);
				groundTilemap.SetTile(start + Vector3Int.left * length + Vector3Int.down * 2
					, groundTilebaseList[CurrentScene][0]);
				// x is shifted by 1 and the centre x is negative because the corridor extends left
				// of the object's position.
				tilemapPath.transform.localPosition = new Vector2(start.x + 1, start.y - 1);
				tilemapPath.Initialization(pathMatrix.Count, new Vector2(length, 4), new Vector2(-length / 2f, 1f));
				break;
			// Mirror of case 1, growing toward negative y. The openings are at row start.y+1 and
			// row start.y-length.
			case 3:
				for (int i = 0; i < length; ++i)
				{
					bottomWallTilemap.SetTile(start + Vector3Int.down * i + Vector3Int.left * 2
					, bottomWallTilebase[CurrentScene]);
					groundTilemap.SetTile(start + Vector3Int.down * i + Vector3Int.left
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.down * i
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.down * i + Vector3Int.right
						, groundTilebaseList[CurrentScene][0]);
					groundTilemap.SetTile(start + Vector3Int.down * i + Vector3Int.right * 2
						, groundTilebaseList[CurrentScene][0]);
					bottomWallTilemap.SetTile(start + Vector3Int.down * i + Vector3Int.right * 3
					, bottomWallTilebase[CurrentScene]);
				}
				bottomWallTilemap.SetTile(start + Vector3Int.up + Vector3Int.left
				, null);
				groundTilemap.SetTile(start + Vector3Int.up + Vector3Int.left
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.up
				, null);
				groundTilemap.SetTile(start + Vector3Int.up
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.up + Vector3Int.right
				, null);
				groundTilemap.SetTile(start + Vector3Int.up + Vector3Int.right
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.up + Vector3Int.right * 2
				, null);
				groundTilemap.SetTile(start + Vector3Int.up + Vector3Int.right * 2
					, groundTilebaseList[CurrentScene][0]);

				bottomWallTilemap.SetTile(start + Vector3Int.down * length + Vector3Int.left
				, null);
				groundTilemap.SetTile(start + Vector3Int.down * length + Vector3Int.left
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.down * length
				, null);
				groundTilemap.SetTile(start + Vector3Int.down * length
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.down * length + Vector3Int.right
				, null);
				groundTilemap.SetTile(start + Vector3Int.down * length + Vector3Int.right
					, groundTilebaseList[CurrentScene][0]);
				bottomWallTilemap.SetTile(start + Vector3Int.down * length + Vector3Int.right * 2
				, null);
				groundTilemap.SetTile(start + Vector3Int.down * length + Vector3Int.right * 2
					, groundTilebaseList[CurrentScene][0]);
				// y is shifted by 1 and the centre y is negative because the corridor extends
				// below the object's position.
				tilemapPath.transform.localPosition = new Vector2(start.x, start.y + 1);
				tilemapPath.Initialization(pathMatrix.Count, new Vector2(4, length), new Vector2(1f, -length / 2f));
				break;
		}
		Paths.Add(
		tilemapPath.transform
		);
	}
	/// <summary>
	/// Joins some pairs of side-by-side rooms with extra corridors. Which pairs get one depends on
	/// the room indices and a random roll.
	/// </summary>
	public void GenerateAdditionalConnectedPath()
	{
		for (int i = 0; i < rectangleMatrix.Count; ++i)
		{
			// The four grid cells next to room i. A room j at one of these cells is adjacent to
			// it.
			List<Vector2Int> checkPointRectangleMatrix = new List<Vector2Int>()
			{ rectangleMatrix[i] + Vector2Int.right,rectangleMatrix[i] + Vector2Int.up,
			rectangleMatrix[i] - Vector2Int.right,rectangleMatrix[i] - Vector2Int.up };
			List<Vector2Int> targetPointList = new List<Vector2Int>();
			for (int j = 0; j < rectangleMatrix.Count; ++j)
			{
				for (int k = 0; k < checkPointRectangleMatrix.Count; ++k)
				{
					if (rectangleMatrix[j].x == checkPointRectangleMatrix[k].x
					&& rectangleMatrix[j].y == checkPointRectangleMatrix[k].y)
					{
						// Stores the pair as (lower index, higher index), so the same pair looks
						// identical whichever room finds it.
						targetPointList.Add(i < j ? new Vector2Int(i, j) : new Vector2Int(j, i));
					}
				}
			}
			for (int j = 0; j < targetPointList.Count; ++j)
			{
				// Check whether duplicate or not
				bool haveBeenDuplicated = false;
				// Skips pairs already in pathMatrix. A pair that lost its roll is not recorded, so
				// it gets a second roll when the other room of the pair is scanned.
				for (int k = 0; k < pathMatrix.Count; ++k)
				{
					if (targetPointList[j].x == pathMatrix[k].x
					&& targetPointList[j].y == pathMatrix[k].y)
					{
						haveBeenDuplicated = true;
						break;
					}
				}
				if (!haveBeenDuplicated)
				{
					int randomValue = Random.Range(0, 100);
					// Because x is the lower index, only three cases can arise. A roll builds the
					// path with chance 76% when both indices are below 6, 51% when only x is, and
					// 26% when neither is. For example, pair (2, 7) needs a roll of 50 or less.
					if (!(targetPointList[j].x < 6 && targetPointList[j].y < 6 && randomValue <= 75)
					&& !(targetPointList[j].x < 6 && targetPointList[j].y >= 6 && randomValue <= 50)
					&& !(targetPointList[j].x >= 6 && targetPointList[j].y >= 6 && randomValue <= 25)
					)
					{
						continue;
					}
					int currentDirection = 0;
					// Direction runs from the lower-index room to the higher one. The pair came
					// from a unit-step neighbour check, so one of the four cases always matches.
					Vector2Int diff = rectangleMatrix[targetPointList[j].y] - rectangleMatrix[targetPointList[j].x];
					switch (diff)
					{
						case Vector2Int x when x == Vector2Int.right:
							currentDirection = 0;
							break;
						case Vector2Int x when x == Vector2Int.up:
							currentDirection = 1;
							break;
						case Vector2Int x when x == Vector2Int.left:
							currentDirection = 2;
							break;
						case Vector2Int x when x == Vector2Int.down:
							currentDirection = 3;
							break;
					}
					switch (currentDirection)
					{
						case 0:
							// The corridor starts at room x's right edge and spans the gap to room
							// y. Example: offset x = 0, width 20, other offset 30 gives start
							// column 20 and length 10, and the far opening lands on column 30.
							GenerateConnectedPath(new Vector3Int(
							startPointOffsetList[targetPointList[j].x].x + widthList[targetPointList[j].x],
							startPointList[targetPointList[j].x].y + (maxHeight / 2),
							0),
							Mathf.Abs(startPointOffsetList[targetPointList[j].x].x - startPointOffsetList[targetPointList[j].y].x)
							- widthList[targetPointList[j].x],
							currentDirection);
							break;
						case 1:
							// The corridor starts just above room x, and its x is set from
							// startPointList and maxWidth. Its length is the vertical offset
							// difference minus room x's height.
							GenerateConnectedPath(new Vector3Int(
							startPointList[targetPointList[j].x].x + (maxWidth / 2) - 1,
							startPointOffsetList[targetPointList[j].x].y + heightList[targetPointList[j].x],
							0),
							Mathf.Abs(startPointOffsetList[targetPointList[j].x].y - startPointOffsetList[targetPointList[j].y].y)
							- heightList[targetPointList[j].x],
							currentDirection);
							break;
						case 2:
							// Room y lies to the left, so the corridor starts one column left of
							// room x. It subtracts room y's width, since the gap ends at room y's
							// right edge.
							GenerateConnectedPath(new Vector3Int(
							startPointOffsetList[targetPointList[j].x].x - 1,
							startPointList[targetPointList[j].x].y + (maxHeight / 2),
							0),
							Mathf.Abs(startPointOffsetList[targetPointList[j].x].x - startPointOffsetList[targetPointList[j].y].x)
							- widthList[targetPointList[j].y],
							currentDirection);
							break;
						case 3:
							// Room y lies below, so the corridor starts one row under room x. It
							// subtracts room y's height to measure the gap down to room y's top.
							GenerateConnectedPath(new Vector3Int(
							startPointList[targetPointList[j].x].x + (maxWidth / 2) - 1,
							startPointOffsetList[targetPointList[j].x].y - 1,
							0),
							Mathf.Abs(startPointOffsetList[targetPointList[j].x].y - startPointOffsetList[targetPointList[j].y].y)
							- heightList[targetPointList[j].y],
							currentDirection);
							break;
					}
					// Recording the pair only after building blocks later duplicates and matches
					// the index passed to TilemapPath.Initialization.
					pathMatrix.Add(targetPointList[j]);
				}
			}
		}
	}
}

/*
 * Provides grid helpers that read and change a 2D array of Socket cells during world generation.
 * FindPath runs a cheapest-first search, keeping queued PathNode chains in MinHeap, and CreatePath
 * walks the chain it returns to build a route and mark bridges. Other helpers flood-fill a region,
 * smooth heights and place prefabs as Lots. Two road generators sit behind IRoadCreator: an
 * L-system string interpreter and a priority-ordered branching generator. Most methods share the
 * GenerationRules.Instance socket grid, so flags set by one call (Road, Lot, Bridge) change what
 * later calls accept or avoid.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using WorldGenerationEngine.Input;
using WorldGenerationEngine.Utils;
using Random = WorldGenerationEngine.Utils.RandomNumberGenerator;

namespace WorldGenerationEngine
{
	public static class SocketUtils
	{
		/// <summary>
		/// Four offsets indexed by a road rotation: 0 is +y, 1 is +x, 2 is -y and 3 is -x, matching
		/// the values getRotationToRoad returns. placePrefab uses the entry to bounds-check the
		/// socket on the road side.
		/// </summary>
		private static Vector2i[] socketNeighbors = new Vector2i[]
		{
			new Vector2i(0, 1),
			new Vector2i(1, 0),
			new Vector2i(0, -1),
			new Vector2i(-1, 0)
		};
		/// <summary>
		/// Eight-way offsets that FindPath expands from each node.
		/// </summary>
		private static List<SocketUtils.Surr> normalNeighbors = new List<SocketUtils.Surr>
		{
			new SocketUtils.Surr(-1, 1),
			new SocketUtils.Surr(0, 1),
			new SocketUtils.Surr(1, 1),
			new SocketUtils.Surr(-1, 0),
			new SocketUtils.Surr(1, 0),
			new SocketUtils.Surr(-1, -1),
			new SocketUtils.Surr(0, -1),
			new SocketUtils.Surr(1, -1)
		};
		public static List<SocketUtils.Surr> neighbors = new List<SocketUtils.Surr>
		{
			new SocketUtils.Surr(-1, 1),
			new SocketUtils.Surr(0, 1),
			new SocketUtils.Surr(1, 1),
			new SocketUtils.Surr(-1, 0),
			new SocketUtils.Surr(1, 0),
			new SocketUtils.Surr(-1, -1),
			new SocketUtils.Surr(0, -1),
			new SocketUtils.Surr(1, -1)
		};
		/// <summary>
		/// Four orthogonal offsets in the order +y, +x, -y, -x, used by FloodFill.
		/// </summary>
		public static List<SocketUtils.Surr> neighborsFourWay = new List<SocketUtils.Surr>
		{
			new SocketUtils.Surr(0, 1),
			new SocketUtils.Surr(1, 0),
			new SocketUtils.Surr(0, -1),
			new SocketUtils.Surr(-1, 0)
		};
		/// <summary>
		/// The same four orthogonal offsets in the order +y, -x, +x, -y.
		/// </summary>
		public static List<SocketUtils.Surr> neighborsWater = new List<SocketUtils.Surr>
		{
			new SocketUtils.Surr(0, 1),
			new SocketUtils.Surr(-1, 0),
			new SocketUtils.Surr(1, 0),
			new SocketUtils.Surr(0, -1)
		};
		/// <summary>
		/// A grid offset whose Cost is its squared length: (0,1) gives 1 and (1,1) gives 2.
		/// </summary>
		public class Surr
		{
			public Vector2 Point;
			public int Cost;
			public Surr(int x, int y)
			{
				Point = new Vector2(x, y);
				Cost = x * x + y * y;
			}
		}
		/// <summary>
		/// One search step. next points to the predecessor toward the start, so following next from
		/// the goal node retraces the path backwards. nextListElem is used only by MinHeap to link
		/// queued nodes. cost is the step cost and pathCost is the total from the start.
		/// </summary>
		public class PathNode
		{
			public Vector2 position;
			public int cost;
			public int pathCost;
			public SocketUtils.PathNode next;
			public SocketUtils.PathNode nextListElem;
			public PathNode(Vector2 position, int cost, int pathCost, SocketUtils.PathNode next)
			{
				this.position = position;
				this.cost = cost;
				this.pathCost = pathCost;
				this.next = next;
			}
		}
		/// <summary>
		/// A singly linked list kept sorted ascending by pathCost, not an array heap. Add walks the
		/// list in O(n) and ExtractFirst removes the head in O(1).
		/// </summary>
		public class MinHeap
		{
			private SocketUtils.PathNode listHead;
			public bool HasNext()
			{
				return listHead != null;
			}
			/// <summary>
			/// A node whose cost ties the head's goes in front of it. Elsewhere the node is placed
			/// before the first node whose pathCost is not lower, so among equal costs the newest
			/// comes first. Example: adding 5 to the list 0,5,5 gives 0,5(new),5,5.
			/// </summary>
			public void Add(SocketUtils.PathNode item)
			{
				if (listHead == null)
				{
					listHead = item;
					return;
				}
				if (item.pathCost <= listHead.pathCost)
				{
					item.nextListElem = listHead;
					listHead = item;
					return;
				}
				SocketUtils.PathNode nextListElem = listHead;
				while (nextListElem.nextListElem != null && nextListElem.nextListElem.pathCost < item.pathCost)
				{
					nextListElem = nextListElem.nextListElem;
				}
				item.nextListElem = nextListElem.nextListElem;
				nextListElem.nextListElem = item;
			}
			/// <summary>
			/// Dereferences the head unconditionally, so calling it on an empty list throws.
			/// Callers test HasNext first.
			/// </summary>
			public SocketUtils.PathNode ExtractFirst()
			{
				SocketUtils.PathNode result = listHead;
				listHead = listHead.nextListElem;
				return result;
			}
		}
		/// <summary>
		/// Walks the chain from the goal back toward the start, so the route is ordered
		/// end-to-start. It is empty when FindPath returns null. The walk can stop early where the
		/// route meets an existing network, and that meeting cell is included as the last entry.
		/// </summary>
		public static List<Vector2i> CreatePath(Socket[,] socketArray, Vector2i start, Vector2i end, Socket.TypeFlags roadFlags)
		{
			SocketUtils.PathNode pathNode = SocketUtils.FindPath(socketArray, new Vector2(start.x, start.y), new Vector2(end.x, end.y), roadFlags);
			List<Vector2i> route = new List<Vector2i>();
			int routeLength = 0;
			while (pathNode != null)
			{
				route.Add(new Vector2i(pathNode.position));
				routeLength++;
				// Water cells on the route become bridges: Bridge is added and both the requested
				// road flags and Road are cleared. Only cells actually reached by this walk are
				// changed.
				if (socketArray[(int)pathNode.position.x, (int)pathNode.position.y].HasFlag(Socket.TypeFlags.Water))
				{
					socketArray[(int)pathNode.position.x, (int)pathNode.position.y].AddFlag(Socket.TypeFlags.Bridge);
					socketArray[(int)pathNode.position.x, (int)pathNode.position.y].RemoveFlag(roadFlags);
					socketArray[(int)pathNode.position.x, (int)pathNode.position.y].RemoveFlag(Socket.TypeFlags.Road);
				}
				pathNode = pathNode.next;
				// Country routes end at the next water cell or at an unparented Country socket.
				// That cell is appended without bridge flags.
				if (pathNode != null && roadFlags == Socket.TypeFlags.Country && (socketArray[(int)pathNode.position.x, (int)pathNode.position.y].HasFlag(Socket.TypeFlags.Water) || socketArray[(int)pathNode.position.x, (int)pathNode.position.y].HasFlag(Socket.TypeFlags.Country)) && socketArray[(int)pathNode.position.x, (int)pathNode.position.y].ParentSocket == null)
				{
					route.Add(new Vector2i(pathNode.position));
					break;
				}
				// routeLength counts cells already added, so a route can join an unparented
				// Highway socket only after at least 11 cells. Example: after the 11th cell, a
				// Highway next cell ends the route there.
				if (routeLength > 10 && pathNode != null && socketArray[(int)pathNode.position.x, (int)pathNode.position.y].HasFlag(Socket.TypeFlags.Highway) && socketArray[(int)pathNode.position.x, (int)pathNode.position.y].ParentSocket == null)
				{
					route.Add(new Vector2i(pathNode.position));
					break;
				}
			}
			return route;
		}
		/// <summary>
		/// Breadth-first fill over four-way neighbours of the global socket grid. It skips Hub
		/// sockets and keeps cells within maxDistance of start whose height is within
		/// validHeightDiff of start's height. Membership tests use List.Contains, so cost grows
		/// quadratically with region size. The start socket is always in the result.
		/// </summary>
		public static List<Socket> FloodFill(Socket start, int maxDistance, int validHeightDiff = 6)
		{
			List<Socket> filled = new List<Socket>();
			List<Socket> queue = new List<Socket>();
			List<Socket> outOfRange = new List<Socket>();
			queue.Add(start);
			filled.Add(start);
			while (queue.Count > 0)
			{
				for (int i = 0; i < SocketUtils.neighborsFourWay.Count; i++)
				{
					Vector2i neighborIndex = new Vector2i(queue[0].IndexX, queue[0].IndexY) + new Vector2i(SocketUtils.neighborsFourWay[i].Point);
					// A neighbour is tested only if it is inside the grid, was not already
					// rejected for distance, is not filled or queued, and is not a Hub.
					if (neighborIndex.x >= 0 && neighborIndex.x < GenerationRules.Instance.Sockets.GetLength(0) && neighborIndex.y >= 0 && neighborIndex.y < GenerationRules.Instance.Sockets.GetLength(1) && !outOfRange.Contains(GenerationRules.Instance.Sockets[neighborIndex.x, neighborIndex.y]) && !filled.Contains(GenerationRules.Instance.Sockets[neighborIndex.x, neighborIndex.y]) && !queue.Contains(GenerationRules.Instance.Sockets[neighborIndex.x, neighborIndex.y]) && !GenerationRules.Instance.Sockets[neighborIndex.x, neighborIndex.y].HasFlag(Socket.TypeFlags.Hub))
					{
						// Distance is measured from start, not from the cell being expanded, and
						// compared against maxDistance squared. Example: maxDistance 3 rejects an
						// offset of (3,1) because 10 > 9.
						if (XUtils.DistanceSqr(start.Index, neighborIndex) > maxDistance * maxDistance)
						{
							// Remembered so it is not re-tested from another neighbour. Cells
							// failing the height test are not remembered and may be tested again.
							outOfRange.Add(GenerationRules.Instance.Sockets[neighborIndex.x, neighborIndex.y]);
						}
						else if (Mathf.Abs(filled[0].Height - GenerationRules.Instance.Sockets[neighborIndex.x, neighborIndex.y].Height) <= validHeightDiff)
						{
							filled.Add(GenerationRules.Instance.Sockets[neighborIndex.x, neighborIndex.y]);
							queue.Add(GenerationRules.Instance.Sockets[neighborIndex.x, neighborIndex.y]);
						}
					}
				}
				// The queue's head is consumed only after all four neighbours
				// have been checked.
				queue.RemoveAt(0);
			}
			return filled;
		}
		/// <summary>
		/// Cheapest-first search over eight-way neighbours from start to end. It returns the end's
		/// node, or null when an index is out of range or end is unreachable. Water and Lot sockets
		/// are never entered, and height steps of 4 or more are impassable.
		/// </summary>
		private static SocketUtils.PathNode FindPath(Socket[,] socketArray, Vector2 start, Vector2 end, Socket.TypeFlags roadFlags)
		{
			SocketUtils.PathNode startNode = new SocketUtils.PathNode(start, 0, 0, null);
			SocketUtils.MinHeap minHeap = new SocketUtils.MinHeap();
			minHeap.Add(startNode);
			Vector2i startIndex = new Vector2i(start);
			Vector2i endIndex = new Vector2i(end);
			if (startIndex.x < 0 || startIndex.x >= socketArray.GetLength(0))
			{
				Log.Error("Start Pos X out of range");
				return null;
			}
			if (startIndex.y < 0 || startIndex.y >= socketArray.GetLength(1))
			{
				Log.Error("Start Pos Y out of range");
				return null;
			}
			if (endIndex.x < 0 || endIndex.x >= socketArray.GetLength(0))
			{
				Log.Error("End Pos X out of range");
				return null;
			}
			if (endIndex.y < 0 || endIndex.y >= socketArray.GetLength(1))
			{
				Log.Error("End Pos Y out of range");
				return null;
			}
			// Cells are marked visited when first queued, not when extracted. Each cell is
			// therefore queued once, and its first-found cost is kept even if a cheaper route
			// reaches it later.
			bool[,] visited = new bool[socketArray.GetLength(0), socketArray.GetLength(1)];
			visited[startIndex.x, startIndex.y] = true;
			while (minHeap.HasNext())
			{
				SocketUtils.PathNode pathNode = minHeap.ExtractFirst();
				Vector2i currentIndex = new Vector2i((int)pathNode.position.x, (int)pathNode.position.y);
				if (currentIndex == endIndex)
				{
					return pathNode;
				}
				if (currentIndex.x >= 0 && currentIndex.x < visited.GetLength(0) && currentIndex.y >= 0 && currentIndex.y < visited.GetLength(1))
				{
					Socket current = socketArray[currentIndex.x, currentIndex.y];
					List<SocketUtils.Surr> offsets = SocketUtils.normalNeighbors;
					for (int i = 0; i < offsets.Count; i++)
					{
						SocketUtils.Surr surr = offsets[i];
						Vector2 neighborPosition = pathNode.position + surr.Point;
						Vector2i neighborIndex = new Vector2i(neighborPosition);
						if (neighborIndex.x >= 0 && neighborIndex.x < visited.GetLength(0) && neighborIndex.y >= 0 && neighborIndex.y < visited.GetLength(1))
						{
							Socket neighbor = socketArray[neighborIndex.x, neighborIndex.y];
							// Water and Lot cells are marked visited so they are never checked
							// again.
							if (neighbor.HasFlag(Socket.TypeFlags.Water))
							{
								visited[neighborIndex.x, neighborIndex.y] = true;
							}
							else if (neighbor.HasFlag(Socket.TypeFlags.Lot))
							{
								visited[neighborIndex.x, neighborIndex.y] = true;
							}
							else
							{
								// Heights come from the HeightData sample at each socket's area
								// centre, not from Socket.Height.
								float x = GenerationRules.Instance.HeightData[(int)current.Area.center.x, (int)current.Area.center.y];
								float y = GenerationRules.Instance.HeightData[(int)neighbor.Area.center.x, (int)neighbor.Area.center.y];
								float heightDiff = Mathf.Abs(x - y);
								if (!(heightDiff >= 4f))
								{
									// The height difference is scaled so small slopes dominate the
									// cost. Example: a 0.25 difference costs 2500 and flat ground
									// costs 0.
									int stepCost = (int)(heightDiff * 10000f);
									if (neighbor.HasFlag(Socket.TypeFlags.Hub) && roadFlags == Socket.TypeFlags.Country)
									{
										// Country roads pay extra to cross a Hub, which pushes
										// them around settlements.
										stepCost += 2000;
									}
									// The previous step's direction (this node minus its
									// predecessor, normalized) is compared with the offset; if
									// they differ, 500 is added as a turn penalty.
									if (pathNode.next != null && (pathNode.position - pathNode.next.position).normalized != surr.Point)
									{
										stepCost += 500;
									}
									// Non-Country roads travel free along unparented Road sockets.
									// This overrides every earlier penalty so the route reuses the
									// existing network.
									if (roadFlags != Socket.TypeFlags.Country && neighbor.HasFlag(Socket.TypeFlags.Road) && neighbor.ParentSocket == null)
									{
										stepCost = 0;
									}
									if (!visited[neighborIndex.x, neighborIndex.y])
									{
										int pathCost = pathNode.pathCost + stepCost;
										minHeap.Add(new SocketUtils.PathNode(neighborPosition, stepCost, pathCost, pathNode));
										visited[neighborIndex.x, neighborIndex.y] = true;
									}
								}
							}
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Adds up to 200 per axis for positions near the grid edge, falling linearly to 0 at the
		/// inner border line. Border width is an eighth of dimension 0, and both axes use it.
		/// Example: width 64 gives border 8; x=2 adds (int)(200*0.75)=150, and x=60 (far border
		/// starts at 56) adds (int)(200*0.5)=100.
		/// </summary>
		private static void GetMapBorderNodeCost(Socket[,] socketArray, ref Vector2i neighborPosition, ref int nodeCost)
		{
			int borderWidth = socketArray.GetLength(0) / 8;
			if (neighborPosition.x < borderWidth)
			{
				nodeCost += (int)(200f * (1f - neighborPosition.x / (float)borderWidth));
			}
			if (neighborPosition.y < borderWidth)
			{
				nodeCost += (int)(200f * (1f - neighborPosition.y / (float)borderWidth));
			}
			int farBorderStart = socketArray.GetLength(0) - borderWidth;
			if (neighborPosition.x > farBorderStart)
			{
				nodeCost += (int)(200f * ((neighborPosition.x - farBorderStart) / (float)borderWidth));
			}
			if (neighborPosition.y > farBorderStart)
			{
				nodeCost += (int)(200f * ((neighborPosition.y - farBorderStart) / (float)borderWidth));
			}
		}
		/// <summary>
		/// Each pass sets every height to the average of itself and the mean of its in-grid
		/// neighbours (3 at corners, 5 on edges, 8 inside). It updates in place in scan order, so
		/// neighbours already visited this pass contribute their new values. Example: height 10
		/// with neighbours averaging 6 becomes 8. Passes of zero or less changes nothing.
		/// </summary>
		public static void SmoothTerrain(Socket[,] Sockets, int Passes = 5)
		{
			int width = Sockets.GetLength(0);
			int depth = Sockets.GetLength(1);
			while (Passes > 0)
			{
				Passes--;
				for (int i = 0; i < width; i++)
				{
					for (int j = 0; j < depth; j++)
					{
						int neighborCount = 0;
						float neighborHeightSum = 0f;
						if (i - 1 >= 0)
						{
							neighborHeightSum += Sockets[i - 1, j].Height;
							neighborCount++;
							if (j - 1 >= 0)
							{
								neighborHeightSum += Sockets[i - 1, j - 1].Height;
								neighborCount++;
							}
							if (j + 1 < depth)
							{
								neighborHeightSum += Sockets[i - 1, j + 1].Height;
								neighborCount++;
							}
						}
						if (i + 1 < width)
						{
							neighborHeightSum += Sockets[i + 1, j].Height;
							neighborCount++;
							if (j - 1 >= 0)
							{
								neighborHeightSum += Sockets[i + 1, j - 1].Height;
								neighborCount++;
							}
							if (j + 1 < depth)
							{
								neighborHeightSum += Sockets[i + 1, j + 1].Height;
								neighborCount++;
							}
						}
						if (j - 1 >= 0)
						{
							neighborHeightSum += Sockets[i, j - 1].Height;
							neighborCount++;
						}
						if (j + 1 < depth)
						{
							neighborHeightSum += Sockets[i, j + 1].Height;
							neighborCount++;
						}
						Sockets[i, j].Height = (Sockets[i, j].Height + neighborHeightSum / neighborCount) * 0.5f;
					}
				}
			}
		}
		/// <summary>
		/// float.MinValue means no desired height, so the candidate's own height is used.
		/// Wilderness POIs and lots are combined into one list and passed to GetRandomPrefab. A
		/// Biome of 255 sends an empty biome name.
		/// </summary>
		public static Lot PlaceRandomPOI(Socket lotPlaceCandidate, int _seed, PrefabSpawnRule prefabSpawnRule = null, int rotationToRoad = -1, string _townshipType = "", string _zoningType = "", bool _isWilderness = false, float _desiredHeight = float.MinValue)
		{
			prefabSpawnRule = SocketUtils.getPrefabSpawnRule(lotPlaceCandidate, prefabSpawnRule, _isWilderness);
			if (_desiredHeight == float.MinValue)
			{
				_desiredHeight = lotPlaceCandidate.Height;
			}
			List<Lot> existingLots = new List<Lot>(GenerationManager.Instance.wildernessPOIs);
			existingLots.AddRange(GenerationManager.Instance.lots);
			return SocketUtils.placePrefab(prefabSpawnRule.GetRandomPrefab(lotPlaceCandidate.Area.center, _seed, _townshipType, _zoningType, (lotPlaceCandidate.Biome != 255) ? BiomeDefinition.BiomeNames[lotPlaceCandidate.Biome] : "", default(Vector2), 255 - (int)(lotPlaceCandidate.Height + 1f), existingLots), lotPlaceCandidate, rotationToRoad, _desiredHeight);
		}
		/// <summary>
		/// Same setup as PlaceRandomPOI, but it asks for prefabs matching _name and places only the
		/// first returned. It returns null when none match.
		/// </summary>
		public static Lot PlacePOIContainingName(Socket lotPlaceCandidate, int _seed, PrefabSpawnRule prefabSpawnRule = null, int rotationToRoad = -1, string _townshipType = "", string _zoningType = "", bool _isWilderness = false, float _desiredHeight = float.MinValue, string _name = "")
		{
			prefabSpawnRule = SocketUtils.getPrefabSpawnRule(lotPlaceCandidate, prefabSpawnRule, _isWilderness);
			if (_desiredHeight == float.MinValue)
			{
				_desiredHeight = lotPlaceCandidate.Height;
			}
			List<Lot> existingLots = new List<Lot>(GenerationManager.Instance.wildernessPOIs);
			existingLots.AddRange(GenerationManager.Instance.lots);
			List<PrefabInfo> prefabsContaining = prefabSpawnRule.GetPrefabsContaining(_name, _townshipType, _zoningType, (lotPlaceCandidate.Biome != 255) ? BiomeDefinition.BiomeNames[lotPlaceCandidate.Biome] : "", lotPlaceCandidate.Area.center, default(Vector2), 255 - (int)(lotPlaceCandidate.Height + 1f), existingLots);
			if (prefabsContaining.Count == 0)
			{
				return null;
			}
			return SocketUtils.placePrefab(prefabsContaining[0], lotPlaceCandidate, rotationToRoad, _desiredHeight);
		}
		/// <summary>
		/// For wilderness it picks cell rule, then wilderness rule, then spawn rule, each seeded by
		/// the world seed and the candidate's centre. If a link is null it logs and returns the
		/// rule passed in, which may be null. Otherwise it always replaces the passed rule with the
		/// cell, hub and spawn rule chain, with no null checks.
		/// </summary>
		private static PrefabSpawnRule getPrefabSpawnRule(Socket lotPlaceCandidate, PrefabSpawnRule prefabSpawnRule, bool _isWilderness)
		{
			if (_isWilderness)
			{
				CellRule randomCellRule = WorldGenerationRules.Instance.CurrentRuleset.GetRandomCellRule(new Vector2i(lotPlaceCandidate.Area.center), GenerationRules.Instance.Seed);
				if (randomCellRule != null)
				{
					WildernessRule randomWildernessRule = randomCellRule.GetRandomWildernessRule(lotPlaceCandidate.Area.center, GenerationRules.Instance.Seed);
					if (randomWildernessRule != null)
					{
						return randomWildernessRule.GetRandomPrefabSpawnRule(lotPlaceCandidate.Area.center, GenerationRules.Instance.Seed);
					}
					Log.Out("Wilderness Rule Is Null");
				}
				else
				{
					Log.Out("Cell Rule Is Null");
				}
			}
			else
			{
				prefabSpawnRule = WorldGenerationRules.Instance.CurrentRuleset.GetRandomCellRule(new Vector2i(lotPlaceCandidate.Area.center), GenerationRules.Instance.Seed).GetRandomHubRule(lotPlaceCandidate.Area.center, GenerationRules.Instance.Seed).GetRandomPrefabSpawnRule(lotPlaceCandidate.Area.center, GenerationRules.Instance.Seed);
			}
			return prefabSpawnRule;
		}
		/// <summary>
		/// Turns the prefab to face the road, converts its footprint to sockets, and rejects the
		/// spot if any covered socket is off-grid, Road, Water or Lot. Only after those checks pass
		/// does it build the Lot and claim the sockets, so a rejected placement changes nothing.
		/// </summary>
		private static Lot placePrefab(PrefabInfo prefabInfo, Socket lotPlaceCandidate, int rotationToRoad, float _desiredHeight)
		{
			if (prefabInfo == null || prefabInfo.Name == "" || prefabInfo.Name == null)
			{
				return null;
			}
			Prefab prefab = GenerationRules.Instance.PrefabDecorator.GetPrefab(prefabInfo.Name, false, false, true);
			// -1 means derive the road side from the candidate's parents.
			int roadRotation = (rotationToRoad == -1) ? SocketUtils.getRotationToRoad(lotPlaceCandidate) : rotationToRoad;
			// Only the upper grid bounds of the road-side neighbour are checked here.
			if (lotPlaceCandidate.IndexX + SocketUtils.socketNeighbors[roadRotation].x >= GenerationRules.Instance.Sockets.GetLength(0))
			{
				return null;
			}
			if (lotPlaceCandidate.IndexY + SocketUtils.socketNeighbors[roadRotation].y >= GenerationRules.Instance.Sockets.GetLength(1))
			{
				return null;
			}
			// Odd rotations swap the prefab's x and z extents.
			byte rotation = (byte)(((byte)prefab.rotationToFaceNorth + roadRotation) % 4);
			int sizeX = (rotation % 2 == 0) ? prefab.size.x : prefab.size.z;
			int sizeZ = (rotation % 2 == 0) ? prefab.size.z : prefab.size.x;
			// A 2-unit margin is added and the result is divided by 8 per socket, rounding up.
			// Example: an extent of 14 needs ceil(16/8)=2 sockets, and 15 needs ceil(17/8)=3.
			Vector2i sizeInSockets = new Vector2i(Mathf.CeilToInt((sizeX + 2) / 8f), Mathf.CeilToInt((sizeZ + 2) / 8f));
			Vector2i placeIndex = new Vector2i(lotPlaceCandidate.IndexX, lotPlaceCandidate.IndexY);
			// For road sides 0 and 1 the footprint extends toward lower indices, so the candidate
			// stays on the edge facing the road. For sides 2 and 3 it extends upward from the
			// candidate.
			if (roadRotation == 0)
			{
				placeIndex.y = placeIndex.y - sizeInSockets.y + 1;
			}
			else if (roadRotation == 1)
			{
				placeIndex.x = placeIndex.x - sizeInSockets.x + 1;
			}
			Vector2i spawnPosition = new Vector2i(lotPlaceCandidate.Area.min.x, lotPlaceCandidate.Area.min.y);
			// The spawn corner is aligned to the candidate's far edge on the same two sides, so
			// the prefab sits against the road.
			if (roadRotation == 0)
			{
				spawnPosition = new Vector2i(lotPlaceCandidate.Area.min.x, lotPlaceCandidate.Area.max.y - sizeZ);
			}
			else if (roadRotation == 1)
			{
				spawnPosition = new Vector2i(lotPlaceCandidate.Area.max.x - sizeX, lotPlaceCandidate.Area.min.y);
			}
			// Every footprint socket is validated before any is modified.
			for (int i = placeIndex.x; i < placeIndex.x + sizeInSockets.x; i++)
			{
				for (int j = placeIndex.y; j < placeIndex.y + sizeInSockets.y; j++)
				{
					Socket socket;
					if (!GenerationRules.Instance.TryGetSocketByGridPos(i, j, out socket))
					{
						return null;
					}
					if (socket.HasFlag(Socket.TypeFlags.Road))
					{
						return null;
					}
					if (socket.HasFlag(Socket.TypeFlags.Water))
					{
						return null;
					}
					if (socket.HasFlag(Socket.TypeFlags.Lot))
					{
						return null;
					}
				}
			}
			// Lot height is set only after every footprint check has passed.
			lotPlaceCandidate.Height = _desiredHeight;
			// World coordinates are centred, so half of WorldSize is subtracted. The stored
			// rotation is the inverse of the effective rotation.
			Lot lot = new Lot(new PrefabInstance(GenerationRules.Instance.PrefabDecorator.GetNextId(), prefab.location, new Vector3i(spawnPosition.x - GenerationRules.Instance.WorldSize / 2, Mathf.CeilToInt(_desiredHeight + 1f + prefab.yOffset), spawnPosition.y - GenerationRules.Instance.WorldSize / 2), (byte)((4 - rotation) % 4), prefab, 0));
			lot.SizeInSockets = sizeInSockets;
			lot.SpawnSocketIndex = placeIndex;
			lot.WorldSpawnCenter = lotPlaceCandidate.Area.center;
			// The claimed area is the area checked above.
			for (int k = placeIndex.x; k < placeIndex.x + sizeInSockets.x; k++)
			{
				for (int l = placeIndex.y; l < placeIndex.y + sizeInSockets.y; l++)
				{
					GenerationRules.Instance.Sockets[k, l].AddFlag(Socket.TypeFlags.Lot);
					GenerationRules.Instance.Sockets[k, l].AddFlag(Socket.TypeFlags.UseSocketHeight);
					GenerationRules.Instance.Sockets[k, l].Height = Mathf.CeilToInt(_desiredHeight);
					GenerationRules.Instance.Sockets[k, l].Flatten();
					lot.UsedSockets.Add(GenerationRules.Instance.Sockets[k, l]);
				}
			}
			// Counted only on a successful placement.
			prefabInfo.SpawnedCount++;
			return lot;
		}
		/// <summary>
		/// Returns the socketNeighbors index pointing from the candidate toward a Road parent, or
		/// toward the grandparent when the parent is not a Road. Parents with smaller x give 3,
		/// larger x gives 1, smaller y gives 2, and anything else gives 0. x is compared first, so
		/// a diagonal parent resolves along x. With no Road found the result is 0.
		/// </summary>
		private static int getRotationToRoad(Socket lotPlaceCandidate)
		{
			Socket parentSocket = lotPlaceCandidate.ParentSocket;
			if (parentSocket == null)
			{
				return 0;
			}
			if (parentSocket.HasFlag(Socket.TypeFlags.Road))
			{
				if (lotPlaceCandidate.IndexX > parentSocket.IndexX)
				{
					return 3;
				}
				if (lotPlaceCandidate.IndexX < parentSocket.IndexX)
				{
					return 1;
				}
				if (lotPlaceCandidate.IndexY > parentSocket.IndexY)
				{
					return 2;
				}
				return 0;
			}
			else
			{
				if (parentSocket.ParentSocket != null)
				{
					parentSocket = parentSocket.ParentSocket;
					if (parentSocket.HasFlag(Socket.TypeFlags.Road))
					{
						if (lotPlaceCandidate.IndexX > parentSocket.IndexX)
						{
							return 3;
						}
						if (lotPlaceCandidate.IndexX < parentSocket.IndexX)
						{
							return 1;
						}
						if (lotPlaceCandidate.IndexY > parentSocket.IndexY)
						{
							return 2;
						}
						return 0;
					}
				}
				return 0;
			}
		}
		public interface IRoadCreator
		{
			List<Path> CreateRoads(Socket startPosition, HubRule hubRule, int maxDistance);
		}
		/// <summary>
		/// Interprets an L-system string as turtle moves over the socket grid, emitting a Street
		/// Path for each new step. Level, LenMod, Axiom and rules are static and shared across
		/// instances. LenMod is overwritten on every CreateRoads call.
		/// </summary>
		public class RoadCreator : SocketUtils.IRoadCreator
		{
			public static int Level;
			public static int LenMod;
			public static string Axiom;
			public static Dictionary<string, string> rules;
			private Random rand;
			private int facingDirection;
			private List<int> roadCache;
			private int roadHash;
			private int lenModSave;
			private List<Vector2> savedPositions;
			private List<Vector2> savedHeadings;
			private List<Path> paths;
			private Vector2 currentPosition;
			private Vector2 movementVector;
			private Vector2 moveVect;
			private Vector2 nextPos;
			private Socket currSocket;
			private Socket nextSocket;
			private string axiom = "";
			public int length = 2;
			public int maxDist = 100;
			static RoadCreator()
			{
				SocketUtils.RoadCreator.Level = 4;
				SocketUtils.RoadCreator.LenMod = 1;
				SocketUtils.RoadCreator.Axiom = "[K]XF+YF*[K]XF+YF*[K]XF+YF*[K]XF+YF*";
				SocketUtils.RoadCreator.rules = new Dictionary<string, string>
				{
					{ "K", "[FFFF]" },
					{ "Y", "-FF[YX]" },
					{ "X", "+FF[XY]" },
					{ "S", "FFF" },
					{ "M", "FFFFFF" },
					{ "L", "FFFFFFFFF" }
				};
			}
			public List<Path> CreateRoads(Socket startPosition, HubRule hubRule, int maxDistance)
			{
				// Uses the hub's axiom and the static Level.
				return this.CreateRoads(startPosition, hubRule, hubRule.StreetGenData.Axiom, SocketUtils.RoadCreator.Level, maxDistance);
			}
			/// <summary>
			/// Rewrites this.axiom once per Level. Each character with a hub rule is replaced by
			/// that rule's string, '*' becomes a random AltCommands entry drawn from rand, and
			/// others are kept. Example: with X→"+FF[XY]" and no rule for F, "XF" becomes
			/// "+FF[XY]F" after one pass. Output length can grow quickly with Level.
			/// </summary>
			private void generateAxiom(HubRule hubRule)
			{
				for (int i = 0; i < SocketUtils.RoadCreator.Level; i++)
				{
					string expanded = string.Empty;
					string source = this.axiom;
					for (int j = 0; j < source.Length; j++)
					{
						char c = source[j];
						if (hubRule.StreetGenData.Rules.ContainsKey(c.ToString()))
						{
							expanded += hubRule.StreetGenData.Rules[c.ToString()];
						}
						else if (c == '*')
						{
							expanded += hubRule.StreetGenData.AltCommands[this.rand.NextInt(0, hubRule.StreetGenData.AltCommands.Length)];
						}
						else
						{
							expanded += c;
						}
					}
					this.axiom = expanded;
				}
			}
			/// <summary>
			/// Resets all per-call state, so one instance can be reused. rand is seeded from the
			/// world seed plus a hash of the start's centre text, so the same start gives the same
			/// expansion. Brackets must balance: an unmatched ']' pops an empty list and throws.
			/// </summary>
			public List<Path> CreateRoads(Socket startPosition, HubRule hubRule, string startAxiom, int level, int maxDistance = 100)
			{
				this.roadCache = new List<int>();
				this.savedPositions = new List<Vector2>();
				this.savedHeadings = new List<Vector2>();
				this.lenModSave = hubRule.StreetGenData.LengthMultiplier;
				this.paths = new List<Path>();
				this.axiom = startAxiom;
				SocketUtils.RoadCreator.LenMod = this.lenModSave;
				if (this.rand == null)
				{
					this.rand = new Random(GenerationRules.Instance.Seed + string.Format("x:{0} y:{1}", startPosition.Area.center.x.ToCultureInvariantString(), startPosition.Area.center.y.ToCultureInvariantString()).GetHashCode());
				}
				else
				{
					this.rand.SetSeed(GenerationRules.Instance.Seed + string.Format("x:{0} y:{1}", startPosition.Area.center.x.ToCultureInvariantString(), startPosition.Area.center.y.ToCultureInvariantString()).GetHashCode());
				}
				this.generateAxiom(hubRule);
				this.currentPosition = new Vector2(startPosition.IndexX, startPosition.IndexY);
				// The turtle starts at the start socket's index heading +y, moving length cells
				// per F scaled by LenMod.
				this.movementVector = new Vector2(0f, this.length);
				startPosition.AddFlag(Socket.TypeFlags.Road);
				if (this.rand == null)
				{
					this.rand = new Random(GenerationRules.Instance.Seed + string.Format("x:{0} y:{1}", startPosition.Area.center.x.ToCultureInvariantString(), startPosition.Area.center.y.ToCultureInvariantString()).GetHashCode());
				}
				else
				{
					this.rand.SetSeed(GenerationRules.Instance.Seed + string.Format("x:{0} y:{1}", startPosition.Area.center.x.ToCultureInvariantString(), startPosition.Area.center.y.ToCultureInvariantString()).GetHashCode());
				}
				for (int i = 0; i < this.axiom.Length; i++)
				{
					switch (this.axiom[i])
					{
					case 'F':
						this.moveVect = this.movementVector * SocketUtils.RoadCreator.LenMod;
						this.nextPos = this.currentPosition + this.moveVect;
						// If either end of the step is off-grid, the F is skipped and the turtle
						// stays put.
						if (GenerationRules.Instance.TryGetSocketByGridPos(Mathf.FloorToInt(this.currentPosition.x), Mathf.FloorToInt(this.currentPosition.y), out this.currSocket) && GenerationRules.Instance.TryGetSocketByGridPos(Mathf.FloorToInt(this.nextPos.x), Mathf.FloorToInt(this.nextPos.y), out this.nextSocket))
						{
							// Steps ending beyond maxDistance from the start mark the current
							// socket PavedRoad and do not move.
							if (Vector2.Distance(new Vector2(startPosition.Index.x, startPosition.Index.y), new Vector2(this.nextSocket.Index.x, this.nextSocket.Index.y)) > maxDistance)
							{
								this.currSocket.AddFlag(Socket.TypeFlags.PavedRoad);
							}
							else if (!this.nextSocket.HasFlag(Socket.TypeFlags.Water) && Mathf.Abs(this.currSocket.Height - this.nextSocket.Height) <= 8f)
							{
								this.currentPosition = this.nextPos;
								this.nextSocket.AddFlag(Socket.TypeFlags.Road);
								// The hash sums the two endpoints' hashes, so the same pair in
								// either order gives the same value and only one Path is recorded.
								this.roadHash = new Vector2(this.currSocket.IndexX, this.currSocket.IndexY).ToCultureInvariantString().GetHashCode() + new Vector2(this.nextSocket.IndexX, this.nextSocket.IndexY).ToCultureInvariantString().GetHashCode();
								if (!this.roadCache.Contains(this.roadHash))
								{
									this.roadCache.Add(this.roadHash);
									this.paths.Add(new Path(this.currSocket, this.nextSocket, 2, Socket.TypeFlags.Street));
								}
							}
						}
						break;
					case '+':
						// Turns 90° clockwise: (0,2) becomes (2,0).
						this.movementVector = new Vector2(this.movementVector.y, -this.movementVector.x);
						break;
					case '-':
						// Turns 90° counter-clockwise: (0,2) becomes (-2,0).
						this.movementVector = new Vector2(-this.movementVector.y, this.movementVector.x);
						break;
					case '[':
						this.savedPositions.Add(this.currentPosition);
						this.savedHeadings.Add(this.movementVector);
						// Only one LenMod value is saved, not a stack, so ']' restores the latest
						// saved value.
						this.lenModSave = SocketUtils.RoadCreator.LenMod;
						break;
					case ']':
						this.currentPosition = this.savedPositions[this.savedPositions.Count - 1];
						this.movementVector = this.savedHeadings[this.savedHeadings.Count - 1];
						SocketUtils.RoadCreator.LenMod = this.lenModSave;
						this.savedPositions.RemoveAt(this.savedPositions.Count - 1);
						this.savedHeadings.RemoveAt(this.savedHeadings.Count - 1);
						break;
					}
				}
				return this.paths;
			}
		}
		/// <summary>
		/// Grows streets from a priority queue. The first segment runs in +x from the start, 8
		/// times a random step count between 4 and 6 long. Each round takes the lowest-priority
		/// item, validates and possibly trims it, records it, and queues up to two branches. It
		/// stops when the queue empties or 2000 roads exist.
		/// </summary>
		public class PopDensityRoadCreator : SocketUtils.IRoadCreator
		{
			private Vector2i startPosition;
			private int maxDistance;
			public List<Path> CreateRoads(Socket startPosition, HubRule hubRule, int maxDistance)
			{
				List<Path> roads = new List<Path>();
				this.startPosition = startPosition.Index;
				this.maxDistance = maxDistance;
				int minSteps = 4;
				int maxSteps = 6;
				int stepLength = 8;
				List<SocketUtils.PopDensityRoadCreator.PriorityQueueItem> queue = new List<SocketUtils.PopDensityRoadCreator.PriorityQueueItem>
				{
					new SocketUtils.PopDensityRoadCreator.PriorityQueueItem(startPosition.Index, startPosition.Index + new Vector2i(1, 0) * (stepLength * GenerationRules.Instance.Random.NextInt(minSteps, maxSteps)), 2, 0)
				};
				while (queue.Count > 0 && roads.Count < 2000)
				{
					// OrderBy is stable, so items with equal priority keep their insertion order.
					queue = queue.OrderBy((SocketUtils.PopDensityRoadCreator.PriorityQueueItem qi) => qi.Priority).ToList<SocketUtils.PopDensityRoadCreator.PriorityQueueItem>();
					SocketUtils.PopDensityRoadCreator.PriorityQueueItem priorityQueueItem = queue[0];
					queue.RemoveAt(0);
					if (this.localConstraintsValid(priorityQueueItem))
					{
						roads.Add(new Path(priorityQueueItem.PathStart, priorityQueueItem.PathEnd, priorityQueueItem.Lanes, Socket.TypeFlags.Street));
						queue.AddRange(this.getGlobalGoals(priorityQueueItem));
						// Flips only after an accepted segment, so successive accepted segments
						// alternate branch orientation.
						this.major = !this.major;
					}
				}
				return roads;
			}
			/// <summary>
			/// Queues a branch from PathEnd and one from PathStart, each 6 times a random step
			/// count between 2 and 4 long. When major is set they follow the downhill flow's right
			/// and left normals; otherwise they run downhill from the end and uphill from the
			/// start. A branch is dropped if its start or end is off-grid.
			/// </summary>
			private List<SocketUtils.PopDensityRoadCreator.PriorityQueueItem> getGlobalGoals(SocketUtils.PopDensityRoadCreator.PriorityQueueItem _pqi)
			{
				List<SocketUtils.PopDensityRoadCreator.PriorityQueueItem> goals = new List<SocketUtils.PopDensityRoadCreator.PriorityQueueItem>();
				Socket socket;
				Vector2i direction = _pqi.PathEnd - _pqi.PathStart;
				if (direction.x == 0)
				{
					direction.y = ((direction.y > 0) ? 1 : -1);
					direction.x = 0;
				}
				else
				{
					direction.x = ((direction.x > 0) ? 1 : -1);
					direction.y = 0;
				}
				int priorityOffset = 1;
				int minSteps = 2;
				int maxSteps = 4;
				int stepLength = 6;
				Socket endSocket;
				if (GenerationRules.Instance.TryGetSocketByGridPos(_pqi.PathEnd.x, _pqi.PathEnd.y, out socket))
				{
					if (this.major)
					{
						direction = XUtils.GetNormalRight(socket.DownhillFlowVector);
					}
					else
					{
						direction = socket.DownhillFlowVector;
					}
					Vector2i branchEnd = socket.Index + direction * (stepLength * GenerationRules.Instance.Random.NextInt(minSteps, maxSteps));
					if (GenerationRules.Instance.TryGetSocketByGridPos(branchEnd.x, branchEnd.y, out endSocket))
					{
						// Priorities rise as branches are added. Example: with a parent at 0, the
						// end branch gets 2 and the start branch 3; if the end branch is dropped,
						// the start branch gets 2.
						goals.Add(new SocketUtils.PopDensityRoadCreator.PriorityQueueItem(socket.Index, endSocket.Index, 2, _pqi.Priority + 1 + priorityOffset));
						priorityOffset++;
					}
				}
				if (GenerationRules.Instance.TryGetSocketByGridPos(_pqi.PathStart.x, _pqi.PathStart.y, out socket))
				{
					if (this.major)
					{
						direction = XUtils.GetNormalLeft(socket.DownhillFlowVector);
					}
					else
					{
						direction = socket.DownhillFlowVector * -1;
					}
					Vector2i branchEnd = socket.Index + direction * (stepLength * GenerationRules.Instance.Random.NextInt(minSteps, maxSteps));
					if (GenerationRules.Instance.TryGetSocketByGridPos(branchEnd.x, branchEnd.y, out endSocket))
					{
						goals.Add(new SocketUtils.PopDensityRoadCreator.PriorityQueueItem(socket.Index, endSocket.Index, 2, _pqi.Priority + 1 + priorityOffset));
						priorityOffset++;
					}
				}
				return goals;
			}
			/// <summary>
			/// Returns whether the segment may be built, and can trim or extend its end as a side
			/// effect. It rejects segments starting farther than maxDistance from the creator's
			/// start, or crowded by parallel streets. Meeting a Street at index 1 rejects; further
			/// on, the end is trimmed to that Street as a junction. Water, a height jump over 4, or
			/// a Road just past the end also trim or extend the end, and the result must keep more
			/// than 3 cells.
			/// </summary>
			private bool localConstraintsValid(SocketUtils.PopDensityRoadCreator.PriorityQueueItem _pqi)
			{
				Vector2i direction = _pqi.PathEnd - _pqi.PathStart;
				if (direction.x == 0)
				{
					direction.y = ((direction.y > 0) ? 1 : -1);
					direction.x = 0;
				}
				else
				{
					direction.x = ((direction.x > 0) ? 1 : -1);
					direction.y = 0;
				}
				if (Vector2.Distance(new Vector2(this.startPosition.x, this.startPosition.y), new Vector2(_pqi.PathStart.x, _pqi.PathStart.y)) > this.maxDistance)
				{
					return false;
				}
				for (int i = 0; i < _pqi.Length; i++)
				{
					// The side scan radius is the path length capped at 5.
					int nextCount = Mathf.Min(5, _pqi.Length);
					if (i > 0 && i < _pqi.Length - 1 && this.GetNeighborCountWithRoad(_pqi.SocketPath[i].IndexX, _pqi.SocketPath[i].IndexY, direction, nextCount) > 1)
					{
						return false;
					}
					// Each branch that calls ModifyPathEndIndex recomputes SocketPath and then
					// returns at once, so the loop never continues on a changed list.
					if (i > 0 && _pqi.SocketPath[i].HasFlag(Socket.TypeFlags.Street))
					{
						if (i == 1)
						{
							return false;
						}
						_pqi.ModifyPathEndIndex(_pqi.SocketPath[i].Index);
						return true;
					}
					else if (_pqi.SocketPath[i].HasFlag(Socket.TypeFlags.Water))
					{
						// Example: a 10-cell path with water at index 3 is trimmed to end at index
						// 2. That leaves 3 cells, so it is rejected.
						if (i > 0)
						{
							_pqi.ModifyPathEndIndex(_pqi.SocketPath[i - 1].Index);
							return _pqi.Length > 3;
						}
						return false;
					}
					else
					{
						if (i + 1 < _pqi.Length && Mathf.Abs(_pqi.SocketPath[i].Height - _pqi.SocketPath[i + 1].Height) > 4f)
						{
							_pqi.ModifyPathEndIndex(_pqi.SocketPath[i].Index);
							return _pqi.Length > 3;
						}
						if (i == _pqi.Length - 1)
						{
							// One cell past the end along Normal. If it is a Road, the segment is
							// stretched to join it.
							Vector2i beyondEnd = _pqi.SocketPath[i].Index + _pqi.Normal;
							Socket socket;
							if (GenerationRules.Instance.TryGetSocketByGridPos(beyondEnd.x, beyondEnd.y, out socket) && socket.HasFlag(Socket.TypeFlags.Road))
							{
								_pqi.ModifyPathEndIndex(socket.Index);
								return _pqi.Length > 3;
							}
						}
					}
				}
				return true;
			}
			/// <summary>
			/// Counts sockets in the square of the given radius around (_x,_y), centre excluded,
			/// whose Height exactly equals height. Radius 1 checks up to 8 sockets.
			/// </summary>
			private int GetNeighborCountWithHeight(int _x, int _y, byte height, int radius = 1)
			{
				int count = 0;
				Socket socket;
				for (int i = _x - radius; i <= _x + radius; i++)
				{
					for (int j = _y - radius; j <= _y + radius; j++)
					{
						if ((_x != i || _y != j) && GenerationRules.Instance.TryGetSocketByGridPos(i, j, out socket) && socket.Height == height)
						{
							count++;
						}
					}
				}
				return count;
			}
			/// <summary>
			/// Counts Street sockets, centre excluded, in the range spanned by the absolute
			/// components of the two normals from XUtils scaled by radius. Where those normals are
			/// perpendicular unit vectors, this is a line of 2·radius cells across _dir.
			/// </summary>
			private int GetNeighborCountWithRoad(int _x, int _y, Vector2i _dir, int radius = 1)
			{
				int count = 0;
				Socket socket;
				Vector2i normalRight = XUtils.GetNormalRight(_dir);
				Vector2i normalLeft = XUtils.GetNormalLeft(_dir);
				for (int i = _x - radius * Mathf.Abs(normalLeft.x); i <= _x + radius * Mathf.Abs(normalRight.x); i++)
				{
					for (int j = _y - radius * Mathf.Abs(normalLeft.y); j <= _y + radius * Mathf.Abs(normalRight.y); j++)
					{
						if ((_x != i || _y != j) && GenerationRules.Instance.TryGetSocketByGridPos(i, j, out socket) && socket.HasFlag(Socket.TypeFlags.Street))
						{
							count++;
						}
					}
				}
				return count;
			}
			/// <summary>
			/// Starts true, so the first accepted segment branches along the flow normals.
			/// </summary>
			private bool major = true;
			/// <summary>
			/// A grid segment with a cached list of the sockets it covers. Normal is a unit axis
			/// direction: the sign of y when x is zero, otherwise the sign of x, so a diagonal span
			/// snaps to the x axis.
			/// </summary>
			private class PriorityQueueItem
			{
				public Vector2i PathStart { get; private set; }
				public Vector2i PathEnd { get; private set; }
				public int Lanes { get; private set; }
				public int Priority { get; private set; }
				public Vector2i Normal { get; private set; }
				public int Length { get; private set; }
				public List<Socket> SocketPath = new List<Socket>();
				public PriorityQueueItem(Vector2i _startIndex, Vector2i _endIndex, int _lanes, int _priority)
				{
					this.PathStart = _startIndex;
					this.PathEnd = _endIndex;
					this.Lanes = _lanes;
					this.Priority = _priority;
					this.calculateData();
				}
				/// <summary>
				/// Walks from PathStart by Normal, adding each in-grid socket including PathEnd,
				/// and stops early on leaving the grid. Example: (10,5) to (13,5) gives Normal
				/// (1,0) and 4 sockets. When start equals end, nothing is added and Length is 0.
				/// </summary>
				private void calculateData()
				{
					Vector2i vector2i = this.PathEnd - this.PathStart;
					if (vector2i.x == 0)
					{
						vector2i.y = ((vector2i.y > 0) ? 1 : -1);
						vector2i.x = 0;
					}
					else
					{
						vector2i.x = ((vector2i.x > 0) ? 1 : -1);
						vector2i.y = 0;
					}
					this.Normal = vector2i;
					vector2i = this.PathStart;
					this.SocketPath.Clear();
					while (vector2i != this.PathEnd)
					{
						Socket item;
						if (!GenerationRules.Instance.TryGetSocketByGridPos(vector2i.x, vector2i.y, out item))
						{
							break;
						}
						this.SocketPath.Add(item);
						vector2i += this.Normal;
						if (vector2i == this.PathEnd)
						{
							if (!GenerationRules.Instance.TryGetSocketByGridPos(vector2i.x, vector2i.y, out item))
							{
								break;
							}
							this.SocketPath.Add(item);
						}
					}
					this.Length = this.SocketPath.Count;
				}
				/// <summary>
				/// Recomputes Normal, SocketPath and Length, so any earlier SocketPath contents are
				/// replaced.
				/// </summary>
				public void ModifyPathEndIndex(Vector2i _index)
				{
					this.PathEnd = _index;
					this.calculateData();
				}
				public void ModifyPathStartIndex(Vector2i _index)
				{
					this.PathStart = _index;
					this.calculateData();
				}
			}
		}
	}
}

/*
 * Runs A* search over a graph of Node2D objects joined by their Connections lists, with
 * Coord2D.Distance between coordinates as both step cost and estimate to the target. Each public
 * method picks one of three searches by workType: one writes GCost, HCost and Parent onto the
 * nodes themselves, one keeps them on a new Binding2D per opened node, and one also builds a
 * Binding2D per neighbour through createNeighbours. Each search comes in three forms that differ
 * only in the result: a list of nodes, a list of coordinates, or a RouteResult2D with costs.
 */
using UnityEngine;
using System.Collections.Generic;
using Frames;
using System;
using System.Linq;

namespace QuadaNia
{
	namespace AI
	{
		/// <summary>
		/// Has no fields; each call's search state lives in its locals, in the nodes passed in, or
		/// in bindings it creates.
		/// </summary>
		public class AStar 
		{
			/// <summary>
			/// Returns the route from startNode to targetNode inclusive, in walking order. An
			/// unknown workType gives null, and a target that can't be reached an empty route.
			/// </summary>
			public List<Node2D> SearchNodes(Node2D startNode, Node2D targetNode, AlgorithmWork workType = AlgorithmWork.WorkOnInstance, int maxIteration = 1000)
			{
				switch(workType)
				{
				case AlgorithmWork.WorkOnInstance:
					{
						return searchNodes_OnInstance(startNode, targetNode, maxIteration);
					}
				case AlgorithmWork.WorkOnSoftCopy:
					{
						return searchNodes_OnSoftCopy(startNode, targetNode, maxIteration);
					}
				// WorkOnFullCopy is handled by the _OnHardCopy search, which builds its own
				// neighbour bindings.
				case AlgorithmWork.WorkOnFullCopy:
					{
						return searchNodes_OnHardCopy(startNode, targetNode, maxIteration);
					}
				default:
					{
						return null;
					}
				}
			}

			/// <summary>
			/// Same dispatch as SearchNodes, returning the Coordinate of each route node in walking
			/// order instead of the node; null for an unknown workType, empty if the target can't
			/// be reached.
			/// </summary>
			public List<Coord2D> SearchCoords(Node2D startNode, Node2D targetNode, AlgorithmWork workType = AlgorithmWork.WorkOnInstance, int maxIteration = 1000)
			{
				switch(workType)
				{
				case AlgorithmWork.WorkOnInstance:
					{
						return searchCoord_OnInstance(startNode, targetNode, maxIteration);
					}
				case AlgorithmWork.WorkOnSoftCopy:
					{
						return searchCoord_OnSoftCopy(startNode, targetNode, maxIteration);
					}
				case AlgorithmWork.WorkOnFullCopy:
					{
						return searchCoord_OnHardCopy(startNode, targetNode, maxIteration);
					}
				default:
					{
						return null;
					}
				}
			}
			
			/// <summary>
			/// Same dispatch again, returning a RouteResult2D; if the target can't be reached its
			/// three lists are empty and PointCount and both costs stay 0.
			/// </summary>
			public RouteResult2D CreateRouteResult(Node2D startNode, Node2D targetNode, AlgorithmWork workType = AlgorithmWork.WorkOnInstance, int maxIteration = 1000)
			{
				switch(workType)
				{
				case AlgorithmWork.WorkOnInstance:
					{
						return createResult_OnInstance(startNode, targetNode, maxIteration);
					}
				case AlgorithmWork.WorkOnSoftCopy:
					{
						return createResult_OnSoftCopy(startNode, targetNode, maxIteration);
					}
				case AlgorithmWork.WorkOnFullCopy:
					{
						return createResult_OnHardCopy(startNode, targetNode, maxIteration);
					}
				default:
					{
						return null;
					}
				}
			}


			/// <summary>
			/// In-place A*: GCost, HCost and Parent are written onto each Node2D reached and stay
			/// there after the call. Open and closed sets are plain lists, so each pop scans the
			/// whole open set and each membership test is linear.
			/// </summary>
			private List<Coord2D> searchCoord_OnInstance(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				List<Coord2D> route = new List<Coord2D>();
				
				List<Node2D> closedSet = new List<Node2D>();
				List<Node2D> openSet = new List<Node2D>();
				Node2D currentNode;
				float newGCost = 0;
				bool targetFound = false;
				// Counts expansions; it caps the search through the check on maxIteration below.
				int safe = 0;
				
				bool duplicate = false;
				
				currentNode = startNode;
				// Reset because an earlier search may have left a value on the node; other nodes
				// get their GCost overwritten when first opened.
				startNode.GCost = 0;
				openSet.Add (currentNode);
				
				// The loop ends by the break below, or with an empty route when the open set empties
				// before the target is reached.
				while (!targetFound && openSet.Count > 0)
				{
					currentNode = openSet[0];
					
					// Picks the lowest Cost (GCost + HCost); on equal Cost the lower HCost, the
					// one nearer the target, wins, and on a full tie the earlier list entry stays.
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentNode.Cost || (openSet[i].Cost == currentNode.Cost && openSet[i].HCost < currentNode.HCost))
						{
							currentNode = openSet[i];
						}
					}
					
					openSet.Remove (currentNode);
					// A closed node is skipped for good, even if a cheaper path to it turns up
					// later.
					closedSet.Add (currentNode);
					
					// Also stops once safe exceeds maxIteration, and the route then ends at the
					// node just taken rather than at targetNode. With the default 1000, safe is
					// 1001 at the 1002nd pop, so that node ends the route.
					if (currentNode == targetNode || safe > maxIteration)
					{
						targetFound = true;
						
						// Walks Parent links back from the end node, so the list is built end
						// first and reversed below; if startNode is the target the loop runs zero
						// times and the route holds only the start.
						for (Node2D tn = currentNode; tn != startNode; tn = tn.Parent)
						{
							route.Add(tn.Coordinate);
						}
						route.Add(startNode.Coordinate);
						
						route.Reverse();
						break;
					}
					
					// Only the expanded node's own Connections are followed, so a link is one-way
					// unless both nodes list each other.
					foreach (Node2D neighbour in currentNode.Connections)
					{
						if (closedSet.Contains(neighbour))
						{
							continue;
						}
						else
						{
							// Cost so far plus the step length: from a node with GCost 2 to a
							// neighbour 1.5 away gives 3.5.
							newGCost = currentNode.GCost + distance(currentNode, neighbour);							
							
							duplicate = openSet.Contains(neighbour);
							
							// A node not yet open always takes the new cost and parent, replacing
							// whatever an earlier search left; one already open takes them only
							// when the new path is shorter. HCost is set once, when the node first
							// opens.
							if (newGCost < neighbour.GCost || !duplicate)
							{
								neighbour.GCost = newGCost;
								neighbour.Parent = currentNode;
								
								if (!duplicate)
								{
									neighbour.HCost = distance(neighbour, targetNode);
									openSet.Add(neighbour);
								}
							}
						}
					}
					
					safe++;
				}
				
				return route;
			}
			
			
			/// <summary>
			/// Same search, but cost and parent live on a new Binding2D made for each opened node,
			/// so no Node2D field is written. The closed set holds nodes, the open set bindings,
			/// and Parent links run from binding to binding.
			/// </summary>
			private List<Coord2D> searchCoord_OnSoftCopy(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				List<Coord2D> route = new List<Coord2D>();
				
				List<Node2D> closedSet = new List<Node2D>();
				List<Binding2D> openSet = new List<Binding2D>();
				Binding2D currentBinding = new Binding2D();
				float newGCost = 0;
				bool targetFound = false;
				int safe = 0;
				int openSetCount = 0;
				
				// The start binding's GCost is not set here, so it keeps the value a new Binding2D
				// starts with.
				currentBinding.Node = startNode;
				openSet.Add (currentBinding);
				
				while (!targetFound && openSet.Count > 0)
				{
					currentBinding = openSet[0];
					
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentBinding.Cost || (openSet[i].Cost == currentBinding.Cost && openSet[i].HCost < currentBinding.HCost))
						{
							currentBinding = openSet[i];
						}
					}
					
					openSet.Remove (currentBinding);
					// Storing the node, not the binding, lets the Contains check below compare
					// directly against Connections entries.
					closedSet.Add (currentBinding.Node);
					
					if (currentBinding.Node == targetNode || safe > maxIteration)
					{
						targetFound = true;
						
						// Stops on the binding whose Node is startNode; that binding is skipped
						// and the start coordinate added after the loop.
						for (Binding2D tn = currentBinding; tn.Node != startNode; tn = tn.Parent)
						{
							route.Add(tn.Node.Coordinate);
						}
						route.Add(startNode.Coordinate);
						
						route.Reverse();
						break;
					}
					
					foreach (Node2D neighbour in currentBinding.Node.Connections)
					{						
						if (closedSet.Contains(neighbour))
						{
							continue;
						}
						else
						{
							newGCost = currentBinding.GCost + distance(currentBinding.Node, neighbour);
							
							// Open bindings are matched by Node; a new binding is added only on a
							// count of 0, so each node has at most one open binding.
							openSetCount = openSet.Where(o => o.Node == neighbour).Count();
							
							// A node already open is relinked only when this path is shorter.
							if (openSetCount == 0)
							{
								Binding2D bind = new Binding2D();
								bind.Node = neighbour;
								bind.GCost = newGCost;
								bind.HCost = distance(neighbour, targetNode);
								bind.Parent = currentBinding;
								openSet.Add(bind);
							}
							else
							{
								Binding2D open = openSet.First(o => o.Node == neighbour);
								if (newGCost < open.GCost)
								{
									open.GCost = newGCost;
									open.Parent = currentBinding;
								}
							}
						}
					}
					
					safe++;
				}
				
				return route;
			}
			
			
			/// <summary>
			/// Like the soft-copy search, but each expanded binding also gets a list of fresh
			/// neighbour bindings from createNeighbours. Because one node can end up with several
			/// binding objects, both sets hold bindings and every lookup compares by Node.
			/// </summary>
			private List<Coord2D> searchCoord_OnHardCopy(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				List<Coord2D> route = new List<Coord2D>();
				
				// Holds bindings, so the closed set is searched by their Node.
				List<Binding2D> closedSet = new List<Binding2D>();
				List<Binding2D> openSet = new List<Binding2D>();
				Binding2D currentBinding = new Binding2D();
				float newGCost = 0;
				bool targetFound = false;
				int safe = 0;
				int openSetCount = 0;
				
				currentBinding.Node = startNode;
				openSet.Add (currentBinding);
				
				while (!targetFound && openSet.Count > 0)
				{
					currentBinding = openSet[0];
					
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentBinding.Cost || (openSet[i].Cost == currentBinding.Cost && openSet[i].HCost < currentBinding.HCost))
						{
							currentBinding = openSet[i];
						}
					}
					
					openSet.Remove (currentBinding);
					closedSet.Add (currentBinding);
					
					if (currentBinding.Node == targetNode || safe > maxIteration)
					{
						targetFound = true;
						
						for (Binding2D tn = currentBinding; tn.Node != startNode; tn = tn.Parent)
						{
							route.Add(tn.Node.Coordinate);
						}
						route.Add(startNode.Coordinate);
						
						route.Reverse();
						break;
					}
					
					// Made on first expansion and kept on the binding's Neighbours field.
					if (currentBinding.Neighbours == null)
						currentBinding.Neighbours = createNeighbours(currentBinding.Node);
					
					foreach (Binding2D neighbour in currentBinding.Neighbours)
					{
						// Compared by Node, since a neighbour binding is a new object and would
						// never match a closed binding by reference.
						if (closedSet.Any(c => c.Node == neighbour.Node))
						{
							continue;
						}
						else
						{
							newGCost = currentBinding.GCost + distance(currentBinding.Node, neighbour.Node);
							
							openSetCount = openSet.Where(o => o.Node == neighbour.Node).Count();
							// A neighbour binding whose node is already open is left unused, which
							// keeps one open binding per node.
							Binding2D open = openSet.FirstOrDefault(o => o.Node == neighbour.Node) ?? neighbour;
							
							// The binding that holds this node in the open set, or else this new
							// one, takes the cost and parent.
							if (newGCost < open.GCost || openSetCount == 0)
							{
								open.GCost = newGCost;
								open.Parent = currentBinding;
								
								if (openSetCount == 0)
								{
									// In this branch open and neighbour are the same object, so
									// the binding added carries the cost, parent and HCost set
									// here.
									neighbour.HCost = distance(neighbour.Node, targetNode);
									openSet.Add(neighbour);
								}
							}
						}
					}
					
					safe++;
				}
				
				return route;
			}


			/// <summary>
			/// Same in-place search as searchCoord_OnInstance, returning the Node2D objects, which
			/// still carry this search's GCost and Parent.
			/// </summary>
			private List<Node2D> searchNodes_OnInstance(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				List<Node2D> route = new List<Node2D>();

				List<Node2D> closedSet = new List<Node2D>();
				List<Node2D> openSet = new List<Node2D>();
				Node2D currentNode;
				float newGCost = 0;
				bool targetFound = false;
				int safe = 0;

				bool duplicate = false;
				
				currentNode = startNode;
				startNode.GCost = 0;
				openSet.Add (currentNode);
				
				while (!targetFound && openSet.Count > 0)
				{
					currentNode = openSet[0];
					
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentNode.Cost || (openSet[i].Cost == currentNode.Cost && openSet[i].HCost < currentNode.HCost))
						{
							currentNode = openSet[i];
						}
					}
					
					openSet.Remove (currentNode);
					closedSet.Add (currentNode);
					
					// As in the coordinate search, once safe exceeds maxIteration the route ends
					// at the node just taken, short of targetNode.
					if (currentNode == targetNode || safe > maxIteration)
					{
						targetFound = true;
						
						for (Node2D tn = currentNode; tn != startNode; tn = tn.Parent)
						{
							route.Add(tn);
						}
						route.Add(startNode);
						
						route.Reverse();
						break;
					}
					
					foreach (Node2D neighbour in currentNode.Connections)
					{
						if (closedSet.Contains(neighbour))
						{
							continue;
						}
						else
						{
							newGCost = currentNode.GCost + distance(currentNode, neighbour);							
							
							duplicate = openSet.Contains(neighbour);
							
							if (newGCost < neighbour.GCost || !duplicate)
							{
								neighbour.GCost = newGCost;
								neighbour.Parent = currentNode;
								
								if (!duplicate)
								{
									neighbour.HCost = distance(neighbour, targetNode);
									openSet.Add(neighbour);
								}
							}
						}
					}
					
					safe++;
				}
				
				return route;
			}
			
			
			/// <summary>
			/// Soft-copy search returning nodes; costs stay on bindings, so the nodes come back
			/// with their fields untouched.
			/// </summary>
			private List<Node2D> searchNodes_OnSoftCopy(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				List<Node2D> route = new List<Node2D>();
				
				List<Node2D> closedSet = new List<Node2D>();
				List<Binding2D> openSet = new List<Binding2D>();
				Binding2D currentBinding = new Binding2D();
				float newGCost = 0;
				bool targetFound = false;
				int safe = 0;
				int openSetCount = 0;
				
				currentBinding.Node = startNode;
				openSet.Add (currentBinding);
				
				while (!targetFound && openSet.Count > 0)
				{
					currentBinding = openSet[0];
					
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentBinding.Cost || (openSet[i].Cost == currentBinding.Cost && openSet[i].HCost < currentBinding.HCost))
						{
							currentBinding = openSet[i];
						}
					}
					
					openSet.Remove (currentBinding);
					// The closed set holds nodes, so Contains below compares Connections entries
					// by reference.
					closedSet.Add (currentBinding.Node);
					
					if (currentBinding.Node == targetNode || safe > maxIteration)
					{
						targetFound = true;
						
						// Route nodes come from each binding's Node, so the list holds the
						// caller's nodes, not bindings.
						for (Binding2D tn = currentBinding; tn.Node != startNode; tn = tn.Parent)
						{
							route.Add(tn.Node);
						}
						route.Add(startNode);
						
						route.Reverse();
						break;
					}
					
					foreach (Node2D neighbour in currentBinding.Node.Connections)
					{						
						if (closedSet.Contains(neighbour))
						{
							continue;
						}
						else
						{
							newGCost = currentBinding.GCost + distance(currentBinding.Node, neighbour);
							
							openSetCount = openSet.Where(o => o.Node == neighbour).Count();
							
							if (openSetCount == 0)
							{
								Binding2D bind = new Binding2D();
								bind.Node = neighbour;
								bind.GCost = newGCost;
								bind.HCost = distance(neighbour, targetNode);
								bind.Parent = currentBinding;
								openSet.Add(bind);
							}
							else
							{
								Binding2D open = openSet.First(o => o.Node == neighbour);
								if (newGCost < open.GCost)
								{
									open.GCost = newGCost;
									open.Parent = currentBinding;
								}
							}
						}
					}
					
					safe++;
				}
				
				return route;
			}
			
			
			/// <summary>
			/// Hard-copy search returning nodes; a node may have several bindings, so both sets are
			/// searched by Node.
			/// </summary>
			private List<Node2D> searchNodes_OnHardCopy(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				List<Node2D> route = new List<Node2D>();
				
				List<Binding2D> closedSet = new List<Binding2D>();
				List<Binding2D> openSet = new List<Binding2D>();
				Binding2D currentBinding = new Binding2D();
				float newGCost = 0;
				bool targetFound = false;
				int safe = 0;
				int openSetCount = 0;
				
				currentBinding.Node = startNode;
				openSet.Add (currentBinding);
				
				while (!targetFound && openSet.Count > 0)
				{
					currentBinding = openSet[0];
					
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentBinding.Cost || (openSet[i].Cost == currentBinding.Cost && openSet[i].HCost < currentBinding.HCost))
						{
							currentBinding = openSet[i];
						}
					}
					
					openSet.Remove (currentBinding);
					closedSet.Add (currentBinding);
					
					if (currentBinding.Node == targetNode || safe > maxIteration)
					{
						targetFound = true;
						
						for (Binding2D tn = currentBinding; tn.Node != startNode; tn = tn.Parent)
						{
							route.Add(tn.Node);
						}
						route.Add(startNode);
						
						route.Reverse();
						break;
					}
					
					// Built once per binding, from the node's Connections at that moment.
					if (currentBinding.Neighbours == null)
						currentBinding.Neighbours = createNeighbours(currentBinding.Node);
					
					foreach (Binding2D neighbour in currentBinding.Neighbours)
					{
						if (closedSet.Any(c => c.Node == neighbour.Node))
						{
							continue;
						}
						else
						{
							newGCost = currentBinding.GCost + distance(currentBinding.Node, neighbour.Node);
							
							openSetCount = openSet.Where(o => o.Node == neighbour.Node).Count();
							Binding2D open = openSet.FirstOrDefault(o => o.Node == neighbour.Node) ?? neighbour;
							
							if (newGCost < open.GCost || openSetCount == 0)
							{
								open.GCost = newGCost;
								open.Parent = currentBinding;
								
								if (openSetCount == 0)
								{
									neighbour.HCost = distance(neighbour.Node, targetNode);
									openSet.Add(neighbour);
								}
							}
						}
					}
					
					safe++;
				}
				
				return route;
			}
			
			
			
			/// <summary>
			/// In-place search that also records each route node's GCost and two totals. The lists
			/// are created before the loop, so an unreachable target gives empty lists rather than
			/// null.
			/// </summary>
			private RouteResult2D createResult_OnInstance(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				RouteResult2D result = new RouteResult2D();				
				
				List<Node2D> closedSet = new List<Node2D>();
				List<Node2D> openSet = new List<Node2D>();
				Node2D currentNode;
				float newGCost = 0;
				bool targetFound = false;
				int safe = 0;
				
				bool duplicate = false;
				
				result.RouteNodes = new List<Node2D>();
				result.RouteCoords = new List<Coord2D>();
				result.NodeCosts = new List<float>();
				
				currentNode = startNode;
				startNode.GCost = 0;
				openSet.Add (currentNode);
				
				while (!targetFound && openSet.Count > 0)
				{
					currentNode = openSet[0];
					
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentNode.Cost || (openSet[i].Cost == currentNode.Cost && openSet[i].HCost < currentNode.HCost))
						{
							currentNode = openSet[i];
						}
					}
					
					openSet.Remove (currentNode);
					closedSet.Add (currentNode);
					
					if (currentNode == targetNode || safe > maxIteration)
					{
						targetFound = true;
						
						Node2D tn = currentNode;
						float total = 0;
						
						// The end node's GCost: the summed step distances of the whole route.
						result.RouteCost = tn.GCost;
						
						while (tn != startNode)
						{
							result.RouteNodes.Add(tn);
							result.RouteCoords.Add(tn.Coordinate);
							result.NodeCosts.Add(tn.GCost);
							
							tn = tn.Parent;
							
							// Adds the parent's GCost after each step, so TotalCost sums GCost
							// over every route node except the end. For a route S(0), A(1), T(3)
							// the steps add 1 then 0, giving TotalCost 1 while RouteCost is 3.
							total += tn.GCost;
						}
						
						result.RouteNodes.Add(startNode);
						result.RouteCoords.Add(startNode.Coordinate);
						// startNode.GCost was set to 0 and the start is closed before anything can
						// update it, so NodeCosts begins with 0.
						result.NodeCosts.Add(startNode.GCost);
						
						result.RouteNodes.Reverse();
						result.RouteCoords.Reverse();
						// All three lists are reversed together so they stay parallel, start
						// first.
						result.NodeCosts.Reverse();
						
						result.TotalCost = total;
						result.PointCount = result.RouteNodes.Count;
						
						break;
					}
					
					foreach (Node2D neighbour in currentNode.Connections)
					{
						if (closedSet.Contains(neighbour))
						{
							continue;
						}
						else
						{
							newGCost = currentNode.GCost + distance(currentNode, neighbour);
							
							duplicate = openSet.Contains(neighbour);
							
							if (newGCost < neighbour.GCost || !duplicate)
							{
								neighbour.GCost = newGCost;
								neighbour.Parent = currentNode;
								
								if (!duplicate)
								{
									neighbour.HCost = distance(neighbour, targetNode);
									openSet.Add(neighbour);
								}
							}
						}
					}
					
					safe++;
				}
				
				return result;
			}
			
			
			/// <summary>
			/// Soft-copy form of the result search; route costs are read from the bindings, and the
			/// Node2D fields are left as they were.
			/// </summary>
			private RouteResult2D createResult_OnSoftCopy(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				RouteResult2D result = new RouteResult2D();				
				
				List<Node2D> closedSet = new List<Node2D>();
				List<Binding2D> openSet = new List<Binding2D>();
				Binding2D currentBinding = new Binding2D();
				float newGCost = 0;
				bool targetFound = false;
				int safe = 0;
				int openSetCount = 0;
				
				result.RouteNodes = new List<Node2D>();
				result.RouteCoords = new List<Coord2D>();
				result.NodeCosts = new List<float>();
				
				currentBinding.Node = startNode;
				openSet.Add (currentBinding);
				
				while (!targetFound && openSet.Count > 0)
				{
					currentBinding = openSet[0];
					
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentBinding.Cost || (openSet[i].Cost == currentBinding.Cost && openSet[i].HCost < currentBinding.HCost))
						{
							currentBinding = openSet[i];
						}
					}
					
					openSet.Remove (currentBinding);
					closedSet.Add (currentBinding.Node);
					
					if (currentBinding.Node == targetNode || safe > maxIteration)
					{
						targetFound = true;
						
						Binding2D tn = currentBinding;
						float total = 0;
						
						result.RouteCost = tn.GCost;
						
						while (tn.Node != startNode)
						{							
							result.RouteNodes.Add(tn.Node);
							result.RouteCoords.Add(tn.Node.Coordinate);
							result.NodeCosts.Add(tn.GCost);

							tn = tn.Parent;
							
							total += tn.GCost;
						}
						
						// tn is now the start binding, so NodeCosts begins with that binding's
						// GCost.
						result.RouteNodes.Add(tn.Node);
						result.RouteCoords.Add(tn.Node.Coordinate);
						result.NodeCosts.Add(tn.GCost);

						result.RouteNodes.Reverse();
						result.RouteCoords.Reverse();
						result.NodeCosts.Reverse();
						
						result.TotalCost = total;
						result.PointCount = result.RouteNodes.Count;

						break;
					}
					
					foreach (Node2D neighbour in currentBinding.Node.Connections)
					{						
						if (closedSet.Contains(neighbour))
						{
							continue;
						}
						else
						{
							newGCost = currentBinding.GCost + distance(currentBinding.Node, neighbour);
							
							openSetCount = openSet.Where(o => o.Node == neighbour).Count();
							
							if (openSetCount == 0)
							{
								Binding2D bind = new Binding2D();
								bind.Node = neighbour;
								bind.GCost = newGCost;
								bind.HCost = distance(neighbour, targetNode);
								bind.Parent = currentBinding;
								openSet.Add(bind);
							}
							else
							{
								Binding2D open = openSet.First(o => o.Node == neighbour);
								if (newGCost < open.GCost)
								{
									open.GCost = newGCost;
									open.Parent = currentBinding;
								}
							}
						}
					}
					
					safe++;
				}
				
				return result;
			}
			
			
			/// <summary>
			/// Hard-copy form of the result search; totals are computed the same way as in
			/// createResult_OnInstance, from binding costs.
			/// </summary>
			private RouteResult2D createResult_OnHardCopy(Node2D startNode, Node2D targetNode, int maxIteration = 1000)
			{
				RouteResult2D result = new RouteResult2D();				
				
				List<Binding2D> closedSet = new List<Binding2D>();
				List<Binding2D> openSet = new List<Binding2D>();
				Binding2D currentBinding = new Binding2D();
				float newGCost = 0;
				bool targetFound = false;
				int safe = 0;
				int openSetCount = 0;
				
				result.RouteNodes = new List<Node2D>();
				result.RouteCoords = new List<Coord2D>();
				result.NodeCosts = new List<float>();
				
				currentBinding.Node = startNode;
				openSet.Add (currentBinding);
				
				while (!targetFound && openSet.Count > 0)
				{
					currentBinding = openSet[0];
					
					for (int i = 1; i < openSet.Count; i++)
					{
						if (openSet[i].Cost < currentBinding.Cost || (openSet[i].Cost == currentBinding.Cost && openSet[i].HCost < currentBinding.HCost))
						{
							currentBinding = openSet[i];
						}
					}
					
					openSet.Remove (currentBinding);
					closedSet.Add (currentBinding);
					
					if (currentBinding.Node == targetNode || safe > maxIteration)
					{
						targetFound = true;

						Binding2D tn = currentBinding;
						float total = 0;
						
						result.RouteCost = tn.GCost;
						
						while (tn.Node != startNode)
						{
							result.RouteNodes.Add(tn.Node);
							result.RouteCoords.Add(tn.Node.Coordinate);
							result.NodeCosts.Add(tn.GCost);
							
							tn = tn.Parent;
							
							total += tn.GCost;
						}
						
						result.RouteNodes.Add(tn.Node);
						result.RouteCoords.Add(tn.Node.Coordinate);
						result.NodeCosts.Add(tn.GCost);
						
						result.RouteNodes.Reverse();
						result.RouteCoords.Reverse();
						result.NodeCosts.Reverse();
						
						result.TotalCost = total;
						result.PointCount = result.RouteNodes.Count;
						
						break;
					}
					
					if (currentBinding.Neighbours == null)
						currentBinding.Neighbours = createNeighbours(currentBinding.Node);
					
					foreach (Binding2D neighbour in currentBinding.Neighbours)
					{
						if (closedSet.Any(c => c.Node == neighbour.Node))
						{
							continue;
						}
						else
						{
							newGCost = currentBinding.GCost + distance(currentBinding.Node, neighbour.Node);
							
							openSetCount = openSet.Where(o => o.Node == neighbour.Node).Count();
							// Falls back to the new neighbour binding when the node isn't open
							// yet, so one set of assignments serves both cases.
							Binding2D open = openSet.FirstOrDefault(o => o.Node == neighbour.Node) ?? neighbour;
							
							if (newGCost < open.GCost || openSetCount == 0)
							{
								open.GCost = newGCost;
								open.Parent = currentBinding;
								
								if (openSetCount == 0)
								{
									neighbour.HCost = distance(neighbour.Node, targetNode);
									openSet.Add(neighbour);
								}
							}
						}
					}
					
					safe++;
				}
				
				return result;
			}
			
			/// <summary>
			/// Makes one new Binding2D per entry in node.Connections with only Node set; cost,
			/// HCost and Parent are filled if the binding is opened. Connections must not be null,
			/// as the foreach reads it directly.
			/// </summary>
			private List<Binding2D> createNeighbours(Node2D node)
			{
				List<Binding2D> result = new List<Binding2D>();
				
				Binding2D bind;
				
				foreach (Node2D neighbour in node.Connections)
				{
					bind = new Binding2D();
					bind.Node = neighbour;
					result.Add(bind);
				}
				
				return result;
			}
			
			/* Helpers */
			private float distance(Node2D n1, Node2D n2)
			{
				// Serves both as the step cost between linked nodes and as HCost, the estimate to
				// targetNode.
				return Coord2D.Distance (n1.Coordinate, n2.Coordinate);
			}
		}
	}
}

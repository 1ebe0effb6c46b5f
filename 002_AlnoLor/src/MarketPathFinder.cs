/*
 * Finds routes through the market's waypoint graph by listing every loop-free path between
 * transfer points with a depth-first search, then picking one. GetPathNodes turns the source and
 * target into candidate transfer points. For each pair it clears the finder, runs GetPath from the
 * start and calls ChooseOnePath, keeping the shortest choice across pairs. GetPath and
 * showAndSavePath share two pieces of state: the stack, which holds the current branch, and
 * allPath, which collects snapshots of it. Both keep their contents, so Clear must run before each
 * search. Saved paths run end-first, so the final list is reversed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DalsaVan;

public class MarketPathFinder {

	/// <summary>
	/// Every complete path found by the current search, each stored from the end node back to the
	/// start node.
	/// </summary>
	public List<List<MarketPathWaypoint>> allPath;
	/// <summary>
	/// Nodes on the branch being explored, with the start at the bottom; isNodeInStack checks it to
	/// keep paths free of loops.
	/// </summary>
	public Stack<MarketPathWaypoint> stack;
    
    /// <summary>
    /// Its runtime type name is passed to the path check in ChooseOnePath, so it must be set before
    /// that call.
    /// </summary>
    public ICharacter character;        //记录寻路的对象
    
    public MarketPathFinder(int count) {
        
		allPath = new List<List<MarketPathWaypoint>>();
		stack = new Stack<MarketPathWaypoint>();
	}

	public void Clear() {
        
		allPath.Clear();
		stack.Clear();
	}

    //寻路接口
	public static List<MarketPathWaypoint> GetPathNodes(ICharacter character, MarketTransferpoint srcPoint, MarketWaypoint target) {
        MarketPathFinder pathFinder = new MarketPathFinder(MarketPathMgr.Instance.transferPoints.Count);
        pathFinder.character = character;

		// The target is reached through any of the transfer points it lists as arrivable, and each
		// one is tried as a destination.
		List<MarketTransferpoint> nodeList = GetTransferpoint(target);
		List<MarketPathWaypoint> pathList = new List<MarketPathWaypoint>();
		
		foreach (var desPoint in nodeList) {

			pathFinder.Clear();
            pathFinder.GetPath(srcPoint, null, srcPoint, desPoint);
			// The first non-empty choice is taken as is. Later destinations replace it only when
			// strictly shorter, so a choice of 4 nodes followed by one of 3 keeps the 3-node path,
			// and a tie keeps the earlier one. An empty choice leaves pathList empty, so the next
			// non-empty one is taken directly.
			if (pathList.Count > 0) {
				var path = ChooseOnePath(pathFinder);
				if (path.Count > 0 && path.Count < pathList.Count) {
					pathList.Clear();
					pathList.AddRange(path);
				}
			} else {
				pathList.AddRange(ChooseOnePath(pathFinder));
			}
		}
		// Stack snapshots list the destination first, so reversing gives start-to-destination
		// order.
		pathList.Reverse();
		return pathList;
	}

	public static List<MarketPathWaypoint> GetPathNodes(ICharacter character, MarketPathWaypoint source, MarketPathWaypoint target, bool minPath = false) {
		
        MarketPathFinder pathFinder = new MarketPathFinder(MarketPathMgr.Instance.transferPoints.Count);
        pathFinder.character = character;


		List<MarketTransferpoint> startPoints = new List<MarketTransferpoint>();
		// A MarketWaypoint is expanded to its arrivable transfer points and a MarketTransferpoint
		// is used alone. Any other node type yields no candidates, so the result is empty.
		if (source is MarketWaypoint) {
			startPoints = GetTransferpoint(source as MarketWaypoint);
		}
		else if (source is MarketTransferpoint) {
			startPoints.Add(source as MarketTransferpoint);
		}

		List<MarketTransferpoint> desPoints = new List<MarketTransferpoint>();
		if (target is MarketWaypoint) {
			desPoints = GetTransferpoint(target as MarketWaypoint);
		}
		else if (target is MarketTransferpoint) {
			desPoints.Add(target as MarketTransferpoint);
		}

		List<MarketPathWaypoint> pathList = new List<MarketPathWaypoint>();

		// Every start and destination pair is searched, and the same strictly-shorter rule as
		// above decides between pairs.
		foreach (var srcPoint in startPoints) {
			foreach (var desPoint in desPoints) {
				pathFinder.Clear();
				pathFinder.GetPath(srcPoint, null, srcPoint, desPoint);
				if (pathList.Count > 0) {
					var path = ChooseOnePath(pathFinder, minPath);
					
					if (path.Count > 0 && path.Count < pathList.Count) {
						pathList.Clear();
						pathList.AddRange(path);
					}
				} else {
					pathList.AddRange(ChooseOnePath(pathFinder, minPath));
				}
			}
		}

		pathList.Reverse();
		return pathList;
	}

	public static void GetOneTweenPath(MarketWaypoint source, MarketWaypoint target, GameObject go) {
	}
	
	/// <summary>
	/// Drops paths that the configuration marks as blocked for this character type, then returns
	/// one of the rest. With minPath false there is a 50% chance of a uniformly random path;
	/// otherwise it returns a random pick among the shortest. Returned paths keep the end-first
	/// order of allPath.
	/// </summary>
	public static List<MarketPathWaypoint> ChooseOnePath(MarketPathFinder pathFinder, bool minPath = false) {
		
		//去掉那些小黑房
		for (int i = 0, il = pathFinder.allPath.Count; i < il; i ++) {
			var path = pathFinder.allPath[i];
            int k = path.Count;
			
            bool isInvalidate = false;                                          //默认设为false
			for (int j = 0; j < k - 1; j ++) {
                isInvalidate = MarketConfManager.instance.PathInValidate(path[j].gameObject.name,path[j+1].gameObject.name,pathFinder.character.GetType().Name);
                
				if (isInvalidate) {                                             //只要发现存在路径连通问题则整条路径不可用
					pathFinder.allPath.Remove(path);
					il = pathFinder.allPath.Count;
					// Removing a path shifts the list, so the count is refreshed and i is set to
					// -1; the loop's increment then restarts the scan at index 0.
					i = -1;
                    break;
				}
			}
		}
		
		// If no path was found or all were blocked, an empty list comes back.
		if (pathFinder.allPath.Count == 0) {
			return new List<MarketPathWaypoint>();
		}

		if (!minPath) {
			//机率上50%可随机选择路线，去除可能一直是最短路线的单一性
			float random = Random.Range(0, 100);
			// Random.Range with integer bounds gives 0 to 99, so 50 of the 100 outcomes pass.
			// Random.Range(0, Count) excludes the upper bound, so every index it gives is valid.
			if (random < 50) {
				return pathFinder.allPath[Random.Range(0, pathFinder.allPath.Count)];
			}
		}

        //否则选择最短的返回
        int Min_count = pathFinder.allPath[0].Count;
        
		// Finds the smallest path length; for example, lengths 5, 3, 3 give 3.
		foreach (var path in pathFinder.allPath)
		{
			Min_count = (path.Count <= Min_count) ? path.Count : Min_count;
		}
		
		// Collects every path of that length and picks one at random, so in the example either
		// 3-node path can come back.
		List<List<MarketPathWaypoint>> allNodes = pathFinder.allPath.FindAll(
			delegate(List<MarketPathWaypoint> v) { return v.Count == Min_count; 
		});
		int index = Random.Range(0, allNodes.Count);
		return allNodes[index];
	}
                              
    //cNode:当前节点, pNode:前一个节点, sNode:起始节点, eNode:结束节点
    public bool GetPath(MarketPathWaypoint cNode, MarketPathWaypoint pNode, MarketPathWaypoint sNode, MarketPathWaypoint eNode) {
        
		// Each call pushes cNode. If cNode is eNode, the call saves the stack and returns true
		// with cNode still pushed, and the caller pops it. Otherwise the call pops its own node
		// after trying every neighbour and returns false. Either way each push is matched by
		// exactly one pop, and the return value only says which side pops.
		MarketPathWaypoint subNode = null;
		
        // A node passed in as its own predecessor is rejected before anything is pushed, so no pop
        // is owed.
        if (cNode != null && pNode != null && cNode == pNode) {
            return false;
        }
        
		if (cNode != null) {
			int i = 0;
            //将当前节点push入找到一条可行路径的栈
			stack.Push(cNode);
			if (cNode == eNode) {                               //必须在递归查找之前判断,因为可能有多条路线经过此处
                showAndSavePath();
                return true;
            }
			
			//递归找后续路径
			subNode = cNode.GetTransferNodes()[i];
			while (subNode != null) {
				if (pNode != null) {
					// From the second level on, the search skips any neighbour that is the start,
					// the node it just came from, or already on the branch, which keeps each path
					// free of loops. At the root pNode is null and only cNode is on the stack.
					if (subNode == sNode || subNode == pNode || isNodeInStack(subNode)) {
						i++;
						if (i >= cNode.GetTransferNodes().Count) {
							subNode = null;
						} else {
                            subNode = cNode.GetTransferNodes()[i];
						}
						continue;
					}
				}

				if (GetPath(subNode, cNode, sNode, eNode)) {    //链式结构递推通用方法
					// The child reached eNode and left itself on the stack; popping it here
					// restores the branch before the next neighbour is tried.
					stack.Pop();
				}
				i++;
				if (i >= cNode.GetTransferNodes().Count) {
					subNode = null;
				} else {
					subNode = cNode.GetTransferNodes()[i];
				}
			}
			
			stack.Pop();
			return false;
		}
        
		return false;
	}
    
    /// <summary>
    /// 保存当前找到的路径
    /// </summary>
	public void showAndSavePath() {
        
		// Stack.ToArray lists items in pop order, so the saved path runs from the end node back to
		// the start.
		MarketPathWaypoint[] marketPathWaypoint = stack.ToArray();

        List<MarketPathWaypoint> path = new List<MarketPathWaypoint>(marketPathWaypoint);
		allPath.Add(path);
	}

	public bool isNodeInStack(MarketPathWaypoint node) {
        
		return stack.Contains(node);
	}

	public static List<MarketTransferpoint> GetTransferpoint(MarketWaypoint location) {
        
		List<MarketTransferpoint> tpoints = new List<MarketTransferpoint>();
		// Keeps only the transfer points among the location's arrivable points, in their listed
		// order.
		foreach (var point in location.mCanArrivedPoint) {
			if (point is MarketTransferpoint) {
				tpoints.Add((MarketTransferpoint)point);
			}
		}
		return tpoints;
	}

	public static  bool CanArriveWaypoint() {
		return false;
	}

	public static bool TransferpointAdjacent(MarketTransferpoint srcPoint, MarketTransferpoint desPoint) {
		// True only when desPoint is listed directly as arrivable from srcPoint; no search is run.
		return srcPoint.mCanArrivedPoint.Contains(desPoint);
	}

	public static MarketPathWaypoint GetWaypoint(MarketLocation location) {
        
		// Returns the first target point whose Location matches, or null when none does.
		return MarketPathMgr.Instance.targetPoints.Find((v) => { return v.Location == location;});
	}
}

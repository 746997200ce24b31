/*
 * Builds one path per base location, each searched from grid cell (0,0) by PathFinder, and keeps a
 * new set only when every path contains all spawn and base cells; the old set's nodes go back to
 * the pool at that point. getNextMovement is the per-step entry: it builds the paths on first use,
 * then moves an npc to the in-grid, unblocked neighbour whose lowest cost across all paths is
 * below its current cost. validateMovement gates each step, and getAltMoveList runs a short greedy
 * search over pathed neighbours. All methods share pathList and gridRef.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;

namespace Reactor.AI.Pathing
{
    // The path manager manages the requests for paths for the game's npcs
    // and handles all of the pathing functionality.
    public class PathManager
    {
        /// <summary>
        /// Caps how many nodes getAltMoveList may collect before it gives up and returns only the
        /// start point.
        /// </summary>
        protected static int MAX_ALT_PATH_STEPS = 7;
        /// <summary>
        /// Holds one Path per base location, in baseLocations order; stays null until the first
        /// refreshPathing that passes validation.
        /// </summary>
        protected List<Path> pathList;
        protected PathFinder pathFinder;
        protected List<Point> baseLocations, spawnLocations;
        protected NavGrid gridRef;

        // constructor
        public PathManager(NavGrid gridRef, ref List<Point> baseLocations, ref List<Point> spawnLocations)
        {
            // The lists are stored by reference, so later edits by the caller to base or spawn
            // points are seen by validation and reachedGoal.
            this.gridRef = gridRef;
            this.baseLocations = baseLocations;
            this.spawnLocations = spawnLocations;
            pathFinder = new PathFinder(gridRef);
        }

        // This function will request pathing from all spawn/starting locations for the game to all of the game's primary objectives.
        // It returns true if all pathing is successful, and false otherwise.
        public bool refreshPathing()
        {
            // Paths are built into a separate list so that a failed validation leaves the current
            // pathList in use.
            List<Path> newPathList = new List<Path>();

            foreach(Point baseLocation in baseLocations)
            {
                // Every path starts from cell (0,0); only the goal changes from one base to the
                // next.
                newPathList.Add(pathFinder.findPath(new Point(0,0), baseLocation));
            }

            bool validPath = validatePath(ref newPathList);

            if (validPath)
            {
                // purge old pathing
                if (pathList != null) 
                { 
                    // Purge hands each old node to PathNodePool and clears its cell, so the old
                    // Path objects are empty once the new list replaces them.
                    foreach (Path path in pathList)
                    {
                        path.Purge();
                    }
                }
                pathList = newPathList;
            }

            return validPath;
        }

        // This method validates that all game object paths to their respected spawn locations are correct.
        protected bool validatePath(ref List<Path> pathList)
        {
            List<Point> pathedPoints = new List<Point>();

            // A path passes only if it holds a node at every spawn cell and every base cell, and
            // the first missing cell fails the whole set; with two bases and one spawn, each path
            // must hold those three cells.
            foreach (Path path in pathList)
            {
                foreach (Point pathedPoint in pathedPoints)
                {
                    if (!path.Contains(PathNode.GetNodeName(pathedPoint.X, pathedPoint.Y, ref gridRef)))
                    {
                        return false;
                    }
                }

                foreach(Point spawnLocation in spawnLocations)
                {
                    if (!path.Contains(PathNode.GetNodeName(spawnLocation.X, spawnLocation.Y, ref gridRef)))
                    {
                        return false;
                    }
                }

                foreach (Point baseLocation in baseLocations)
                {
                    if (!path.Contains(PathNode.GetNodeName(baseLocation.X, baseLocation.Y, ref gridRef)))
                    {
                        return false;
                    }
                }
            }
            // An empty path list passes, since no path can fail a check.
            return true;
        }

        /// <summary>
        /// Compares the point with each base location by exact X and Y equality; an empty base list
        /// never reports a goal.
        /// </summary>
        public bool reachedGoal(Point currentPoint)
        {
            for(int i = 0; i < baseLocations.Count; i++)
            {
                 if(currentPoint.Equals(baseLocations[i]))
                    return true;
            }
            return false;
        }

        // function to check if npc can move to desired spot
        public bool validateMovement(Point from, Point to)
        {
            // Targets outside the grid are rejected before the occupancy lookup reads the cell.
            if (!gridRef.IsPointValid(to.X, to.Y))
            {
                return false;
            }

            Point cornerNav = Point.Zero;
            NavGridUnit gridUnit;
            gridRef.getNavGridUnit(to.X, to.Y, out gridUnit);
            if (gridUnit.IsOccupied())
            {
                return false;
            }

            int dX = to.X - from.X;
            int dY = to.Y - from.Y;

            // When a step changes both X and Y by one, e.g. (3,3) to (4,4), the two cells it slips
            // between, (4,3) and (3,4), must also be free, so an npc cannot cut past the corner of
            // a blocked cell. A straight two-cell move also sums to 2; then the checks land on the
            // target and on the start cell.
            if( Math.Abs(dX) + Math.Abs(dY) == 2) 
            {
                cornerNav.X = from.X + dX;
                cornerNav.Y = from.Y;
                gridRef.getNavGridUnit(cornerNav.X, cornerNav.Y, out gridUnit);
                if(gridUnit.IsOccupied())
                    return false;
                
                cornerNav.X = from.X;
                cornerNav.Y = from.Y + dY;
                gridRef.getNavGridUnit(cornerNav.X, cornerNav.Y, out gridUnit);
                if(gridUnit.IsOccupied())
                    return false;
            }

            return true;

        }

        /// <summary>
        /// Returns the next cell for an npc at currentPoint, or currentPoint itself when pathing
        /// fails, the point is not in the first path, or no neighbour lowers the cost. The current
        /// cost comes from the first path, while each neighbour's cost is the lowest across all
        /// paths, so the npc descends towards whichever base is cheapest from that neighbour.
        /// </summary>
        public Point getNextMovement(Point currentPoint)
        {
            if (pathList == null)
            {
                // Pathing is built lazily on first use; if it fails validation, there is no path
                // to follow, so the npc stays where it is.
                if (!refreshPathing())
                    return currentPoint;
            }

            Point neighCheck = Point.Zero;
            PathNode currentPathNode, neighborPathNode;
            int neighIndex = 0, neighName = -1;
            int bestCost, neighCheckName;
            int lowestPathIndex;

            // Membership is tested against the first path only; a cell that appears only in other
            // paths is treated as having no route.
            pathList[0].GetNode(PathNode.GetNodeName(currentPoint.X, currentPoint.Y, ref gridRef), out currentPathNode);

            if (currentPathNode == null)        // npc has reached goal already.
                return currentPoint;

            // Only strictly lower costs replace the best, so from a cell of cost 5 with neighbours
            // costing 4, 3 and 3, the first 3 in NEIGHBOR_CHECKS order wins.
            bestCost = currentPathNode.cost;
            neighCheckName = 0;
            int index;
            for (index = 0; index < PathFinder.NEIGHBOR_CHECKS.Length; index++)
            {
                neighCheck.X = currentPathNode.point.X + PathFinder.NEIGHBOR_CHECKS[index].X;
                neighCheck.Y = currentPathNode.point.Y + PathFinder.NEIGHBOR_CHECKS[index].Y;

                neighCheckName = PathNode.GetNodeName(neighCheck.X, neighCheck.Y, ref gridRef);
                // The >= 0 test together with Contains drops indexes outside the grid's range
                // before any node is read.
                if (neighCheckName >= 0 && pathList[0].Contains(neighCheckName) && validateMovement(currentPoint, neighCheck))
                {
                    // The neighbour's node is read from whichever path has the lowest cost at that
                    // cell, with ties going to the lower path index.
                    lowestPathIndex = getLowestCostNodeIndex(ref neighCheck);
                    pathList[lowestPathIndex].GetNode(neighCheckName, out neighborPathNode);
                    int neighCost = neighborPathNode.cost;
                    if (neighCost < bestCost)
                    {
                        bestCost = neighCost;
                        neighIndex = lowestPathIndex;
                        neighName = neighCheckName;
                    }
                }
            }

            // neighName still being -1 means no neighbour qualified, so the npc stays put.
            if (neighName == -1)
                return currentPoint;

            PathNode outputNode;
            pathList[neighIndex].GetNode(neighName, out outputNode);
            return outputNode.point;

        }

        /// <summary>
        /// Returns the lowest cost any path assigns to the cell at this point.
        /// </summary>
        public int getNodeCost(ref Point point)
        {
            return getLowestNodeCost(PathNode.GetNodeName(point.X, point.Y, ref gridRef));
        }

        protected int getLowestCostNodeIndex(ref Point point)
        { return getLowestCostNodeIndex(PathNode.GetNodeName(point.X, point.Y, ref gridRef)); }

        protected int getLowestNodeCost(int nodeName)
        {
            PathNode checkNode;
            int cost, bestCost = -1;

            // bestCost of -1 marks that nothing has been seen yet, so the first path's cost is
            // always taken; costs 8, 5, 5 give 5, and an empty pathList gives -1.
            for (int i = 0; i < pathList.Count; i++)
            {
                pathList[i].GetNode(nodeName, out checkNode);
                cost = checkNode.cost;

                if (cost < bestCost || bestCost == -1)
                {
                    bestCost = cost;
                }
            }
            return bestCost;
        }

        protected int getLowestCostNodeIndex(int nodeName)
        {
            int bestIndex = -666;
            PathNode checkNode;
            int cost, bestCost = -1;

            // Returns the index of the first path holding the lowest cost at the cell, e.g. costs
            // 8, 5, 5 give index 1; -666 comes back only when pathList is empty.
            for (int i = 0; i < pathList.Count; i++)
            {
                pathList[i].GetNode(nodeName, out checkNode);
                cost = checkNode.cost;

                if (cost < bestCost || bestCost == -1)
                {
                    bestCost = cost;
                    bestIndex = i;
                }
            }
            return bestIndex;
        }

        /// <summary>
        /// Searches greedily for a detour: from the point's node in the cheapest path it repeatedly
        /// steps to the cheapest unexpanded, reachable neighbour and returns the points walked,
        /// start excluded, as soon as one costs less than the start. If candidates run out or the
        /// step cap is reached first, it returns a list holding only the start point.
        /// </summary>
        public List<Point> getAltMoveList(Point point)
        {
            // Marks cells already expanded; an entry counts as excluded only when it holds a
            // value.
            Dictionary<int, int?> excludeCheckRefs = new Dictionary<int, int?>();
            PathNode checkNode = null;

            int pathNameRef = PathNode.GetNodeName(point.X, point.Y, ref gridRef);
            int bestIndex = getLowestCostNodeIndex(pathNameRef);
            pathList[bestIndex].GetNode(pathNameRef, out checkNode);
            int optimalCost = checkNode.cost;

            // Expanding the start marks it excluded, so the search never steps back onto it.
            List<PathNode> checkList = getPathedNodeList(ref checkNode, ref excludeCheckRefs);
            PathNode bestNode;
            List<PathNode> movementList = new List<PathNode>();

            // Example: start cost 10 with neighbours costing 10 and 11; the 10 is taken and
            // expanded, and if it borders a 9 the result is the two points with costs 10 and 9.
            while (checkList.Count > 0)
            {
                // The sort uses PathNode's cost comparison, so checkList[0] is the cheapest
                // candidate of this round only; the others are dropped when checkList is replaced
                // by the chosen node's neighbours.
                checkList.Sort();
                bestNode = checkList[0];
                movementList.Add(checkList[0]);
                if (bestNode.cost < optimalCost)        // We are done, because we got a better score!
                    return getPointListFromNodeList(ref movementList);

                // If bestNode's cell was already expanded, this returns an empty list and the loop
                // ends with the fallback.
                checkList = getPathedNodeList(ref bestNode, ref excludeCheckRefs);

                if (movementList.Count >= MAX_ALT_PATH_STEPS) // Only go so far...
                    break;
            }

            // The single start point tells the caller no cheaper cell was found within reach.
            List<Point> newList = new List<Point>();
            newList.Add(point);
            return newList;
        }

        protected List<Point> getPointListFromNodeList(ref List<PathNode> nodeList)
        {
            List<Point> returnList = new List<Point>();
            foreach(PathNode node in nodeList)
            {
                returnList.Add(node.point);
            }
            return returnList;
        }

        /// <summary>
        /// Expands a cell once: the first call marks it excluded and gathers its neighbours, and
        /// later calls for the same cell return an empty list.
        /// </summary>
        protected List<PathNode> getPathedNodeList(ref PathNode checkNode, ref Dictionary<int, int?> excludeRefs)
        {
            List<PathNode> returnList = new List<PathNode>();
            int nodeName = PathNode.GetNodeName(checkNode.point.X, checkNode.point.Y, ref gridRef);

            if (!excludeRefs.ContainsKey(nodeName) || !excludeRefs[nodeName].HasValue) 
            {
                excludeRefs[nodeName] = 1;
                getNeighbors(checkNode.point, ref returnList, ref excludeRefs);
            }

            return returnList;

        }

        /// <summary>
        /// For each path with a node at point, adds that path's node for every in-grid neighbour
        /// that is not excluded and passes validateMovement. A cell held by several paths is added
        /// once per path, each with that path's cost, so the caller's sort sees every path's
        /// option.
        /// </summary>
        protected void getNeighbors(Point point, ref List<PathNode> pathedNodes, ref Dictionary<int, int?> excludeRefs)
        {
            Point neighCheck = Point.Zero;
            int neighRef = PathNode.GetNodeName(point.X, point.Y, ref gridRef);
            PathNode outNode, pathNode;
            foreach (Path path in pathList)
            {
                path.GetNode(neighRef, out pathNode);
                if (pathNode != null)
                {
                    for (int i = 0; i < PathFinder.NEIGHBOR_CHECKS.Length; i++)
                    {
                        neighCheck.X = point.X + PathFinder.NEIGHBOR_CHECKS[i].X;
                        neighCheck.Y = point.Y + PathFinder.NEIGHBOR_CHECKS[i].Y;

                        if ((neighCheck.X >= 0 && neighCheck.X < gridRef.mapSizeX) &&
                            (neighCheck.Y >= 0 && neighCheck.Y < gridRef.mapSizeY))
                        {
                            int name = PathNode.GetNodeName(neighCheck.X, neighCheck.Y, ref gridRef);
                            bool validMove = validateMovement(point, neighCheck);
                            
                            // Find the path node in this active path.
                            path.GetNode(name, out outNode);
                            if (outNode != null)
                            {
                                if (!excludeRefs.ContainsKey(name) || !excludeRefs[name].HasValue)
                                {
                                    if (validMove)
                                    {
                                        pathedNodes.Add(outNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // This function checks if the current point is pathed through ALL active paths.
        public bool checkIfPointPathed(int x, int y)
        {
            // Returns false at the first path with no node at the cell; with an empty pathList it
            // returns true.
            PathNode node;
            int nodeRef = PathNode.GetNodeName(x, y, ref gridRef);

            foreach (Path path in pathList)
            {
                path.GetNode(nodeRef, out node);
                if (node == null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}

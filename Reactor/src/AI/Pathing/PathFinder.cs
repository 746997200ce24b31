/*
 * Floods the grid outward from a goal cell in waves and records each reachable cell in a Path with
 * its cost, step count and parent, so following parents from any recorded cell leads back toward
 * the goal. Orthogonal steps cost 10 and diagonal steps 14, and a diagonal may not cut past an
 * occupied side cell. A cell already recorded can re-parent the node that reached it when that
 * gives a cheaper route. collectNeighbors builds each wave, and the wave is sorted before the next
 * one runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reactor.AI.Pathing;
using Reactor.AI;

namespace Reactor.AI.Pathing
{
    public class PathFinder
    {
        private NavGrid gridRef;

        public static Point[] NEIGHBOR_CHECKS = new Point[]            
        {
            new Point(0, -1),
            new Point(0, 1),
            new Point(-1, 0),
            new Point(1, 0),
            new Point(1,-1),
            new Point(1, 1),
            new Point(-1,-1),
            new Point(-1,1)
        };


        /// <summary>
        /// checkPoint and cornerPoint are scratch fields shared by every call, so one instance must
        /// not run two searches at once.
        /// </summary>
        private Point checkPoint = Point.Zero;

        private Point cornerPoint = Point.Zero;

        public PathFinder(NavGrid gridRef)
        {
            this.gridRef = gridRef;
        }


        public Path findPath(Point startPoint, Point endPoint)
        {
            List<PathNode> bestNodeList = new List<PathNode>();
            Path unitPath = new Path(ref this.gridRef);
            // The root is the goal cell with zero cost and zero steps, so stored costs measure
            // distance to endPoint.
            PathNode rootNode = PathNodePool.GetPathNode(endPoint, null, 0,0);
            bestNodeList.Add(rootNode);


            checkNodes(ref bestNodeList, ref unitPath);

            return unitPath;
        }

        private void checkNodes(ref List<PathNode> nodeList, ref Path path)
        {
            //nodes in the current check that havent been checked before
            PathNode checkedNode;
            int nodeName;
            List<PathNode> tempNodeList = new List<PathNode>();
            List<PathNode> newNodeList = new List<PathNode>();

            // Each pass handles one wave, and the loop ends when a wave queues no new nodes.
            while (nodeList.Count > 0)
            {
                tempNodeList.Clear();
                for (int i = 0; i < nodeList.Count; i++)
                {
                    checkedNode = nodeList[i];
                    nodeName = checkedNode.getNodeName(ref gridRef);
                    // A node queued again after re-parenting had its entry cleared, so it is
                    // stored again here with its new parent and cost.
                    if (!path.Contains(nodeName))
                    {
                        path.SetNode(checkedNode);
                    }

                    collectNeighbors(ref tempNodeList, ref checkedNode.point, ref checkedNode, ref path);
                }
                    // Rotates three lists: the new wave becomes nodeList, the list just processed
                    // is set aside, and the one processed two waves ago becomes the scratch list
                    // that is cleared at the next pass.
                    List<PathNode> swp = tempNodeList;
                    tempNodeList = newNodeList;
                    newNodeList = nodeList;
                    nodeList = swp;
                    nodeList.Sort();

            }
        }

        private void collectNeighbors(ref List<PathNode> tempNodeList, ref Point initPoint, ref PathNode parentNode, ref Path path)
        {
            int nodeName;
            PathNode neighborNode;
            int newCost;

            //check all available spaces
            for (int i = 0; i < NEIGHBOR_CHECKS.Length; i++)
            {
                checkPoint.X = initPoint.X + NEIGHBOR_CHECKS[i].X;
                checkPoint.Y = initPoint.Y + NEIGHBOR_CHECKS[i].Y;

                nodeName = PathNode.GetNodeName(checkPoint.X, checkPoint.Y, ref gridRef);

                // Cells outside the map, or marked with an object, the in-use flag or a block, are
                // skipped entirely.
                if (validatePoint(checkPoint))
                {
                    //expand on a new node
                    if (!path.Contains(nodeName) && validateMovement(initPoint, checkPoint))
                    {
                        // create new node
                        PathNode newNode = PathNodePool.GetPathNode(new Point(checkPoint.X, checkPoint.Y), parentNode, parentNode.cost + getMoveMulti(initPoint, checkPoint), parentNode.steps+1);
                                               
                            
                        //add to path
                        path.SetNode(newNode);
                        //add to nodeList
                        tempNodeList.Add(newNode);

                        
                    }
                    // update cost for neighbors cost from current node being processed
                    else
                    {
                        path.GetNode(nodeName, out neighborNode);

                        if (neighborNode != null)
                        {
                            newCost = neighborNode.cost;
                           

                            // If the neighbor's cost is below that of this node's current parent
                            // and the step is allowed, the node is re-parented onto the neighbor.
                            // For example, a neighbor at 20 against a parent at 30 gives the node
                            // a cost of 30 or 34. The node is then cleared and queued so that
                            // checkNodes stores it again.
                            if (newCost < parentNode.parent.cost && validateMovement(parentNode.point, checkPoint))
                            {
                                parentNode.parent = neighborNode;
                                parentNode.cost = newCost + getMoveMulti(parentNode.point, checkPoint);
                                path.ClearNode(parentNode.getNodeName(ref gridRef));
                                tempNodeList.Add(parentNode);
                            }
                        }
                    }
                }
            }
        }

        public int getMoveMulti(Point p1, Point p2)
        {
            // A Manhattan length of 2 between neighbor cells means a diagonal step; 14
            // approximates 10 times the square root of two.
            if (Math.Abs((p1.X - p2.X))+ Math.Abs((p1.Y - p2.Y)) == 2)
            {
                return 14;
            }
            else
            {
                return 10;
            }
        }
       
        private bool validatePoint(Point point)
        {
            bool isValid = true;

            if (point.X < 0 || point.X >= gridRef.mapSizeX || point.Y < 0 || point.Y >= gridRef.mapSizeY)
            {
                isValid = false;
            }

            if (isValid)
            {
                // Cells holding a unit count as occupied, so units block routes just as walls do.
                if (gridRef.map[point.X, point.Y].IsOccupied())
                {
                    isValid = false;
                }
            }
            
            return isValid;
        }

        protected bool validateMovement(Point from, Point to)
        {
            int xDir, yDir;
            xDir = to.X - from.X;
            yDir = to.Y - from.Y;

            NavGridUnit gridSpace;
            // check corners on diagonal movement
            if (Math.Abs(xDir) + Math.Abs(yDir) == 2)
            {
                cornerPoint.X = from.X + xDir;
                cornerPoint.Y = from.Y;
                gridRef.getNavGridUnit(cornerPoint.X, cornerPoint.Y, out gridSpace);
                if (gridSpace.IsOccupied())
                {
                    return false;
                }

                cornerPoint.X = from.X;
                cornerPoint.Y = from.Y + yDir;
                gridRef.getNavGridUnit(cornerPoint.X, cornerPoint.Y, out gridSpace);
                if (gridSpace.IsOccupied())
                {
                    return false;    
                }
            }
            return true;
        }
    }
}

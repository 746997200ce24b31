/*
 * Pairs a grid point with a parent node, a cost and a step count, and names each cell by its
 * row-major index x + mapSizeX * y, so on a grid 20 wide cell (3,2) is named 43. Nodes compare by
 * cost alone, which is how PathManager's sort picks its cheapest candidate.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Reactor.AI.Pathing
{
    // A node on the path from the start to the end point.
    public class PathNode: IComparable
    {
        public Point point;
        public PathNode parent;
        public int cost;
        public int steps;     

        public PathNode(Point point, PathNode parent, int cost, int steps)
        {
            this.point = point;
            this.parent = parent;
            this.cost = cost;
            this.steps = steps;
        }

        public int getNodeName(ref NavGrid gridRef)
        {
            return GetNodeName(point.X, point.Y, ref gridRef);
        }

        public static int GetNodeName(int x, int y, ref NavGrid GridReference)
        {
            return x + GridReference.mapSizeX * y;
        }

        int IComparable.CompareTo(object node)
        {
            PathNode pNode = node as PathNode;

            return cost.CompareTo(pNode.cost);
        }
    }
}

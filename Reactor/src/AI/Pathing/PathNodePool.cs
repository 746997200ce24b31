/*
 * Keeps one static list of spare PathNode objects shared by every caller. GetPathNode takes the
 * first spare and overwrites all four of its fields, or allocates a new node when the list is
 * empty; AddNode, which Path.Purge calls, puts nodes back and ignores null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Reactor.AI.Pathing
{
    // Utility class to avoid allocation when dealing with a lot of pathfinding.
    public class PathNodePool
    {
        public static List<PathNode> nodePool = new List<PathNode>();

        public static PathNode GetPathNode(Point pathPoint, PathNode parent, int cost, int steps)
        {
            if (nodePool.Count > 0)
            {
                PathNode returnNode = nodePool[0];
                nodePool.RemoveAt(0);
                returnNode.parent = parent;
                returnNode.cost = cost;
                returnNode.steps = steps;
                returnNode.point.X = pathPoint.X;
                returnNode.point.Y = pathPoint.Y;
                return returnNode;
            }
            else
            {
                return new PathNode(pathPoint, parent, cost, steps);
            }
        }

        public static void AddNode(PathNode node)
        {
            if (node == null)
                return;

            nodePool.Add(node);
        }
    }
}

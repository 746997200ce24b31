using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Reactor.AI.Pathing
{
    // Represents a path to some goal from the start of the navigation grid.
    public class Path
    {
        protected PathNode[] pathData;
        protected List<PathNode> activeNodes;
        protected int maxIndex = -1;
        private NavGrid GridReference;

        public Path(ref NavGrid gridReference)
        {
            GridReference = gridReference;

            // One slot per grid cell, indexed by x + mapSizeX * y.
            maxIndex = GridReference.mapSizeX * GridReference.mapSizeY;

            pathData = new PathNode[maxIndex];
            activeNodes = new List<PathNode>();
        }

       // Sets a value at a index - where an index represents a grid point in the nav grid.
        public void SetNode(PathNode node)
        {
            // A node already set for this cell leaves activeNodes first, so Purge pools each node
            // once.
            int iNodeRef = node.getNodeName(ref GridReference);
            if (pathData[iNodeRef] != null)
                activeNodes.Remove(pathData[iNodeRef]);
            pathData[iNodeRef] = node;
            activeNodes.Add(node);
        }

         // Gets a node from the path. Returns null if the spot is empty.
        public void GetNode(int nodeName, out PathNode node)
        {
            if (nodeName >= 0 && nodeName < maxIndex)
            {
                node = pathData[nodeName];
                return;
            }

            node = null;
        }

        // Clears a node from the path.
        public void ClearNode(int nodeName)
        {
            // No bounds check: names outside 0..maxIndex-1 throw.
            activeNodes.Remove(pathData[nodeName]);
            pathData[nodeName] = null;
        }

        // Checks if a particular path contains a node with that name.
        public bool Contains(int nodeName)
        {
            if (nodeName >= maxIndex || nodeName < 0)
            {
                return false;
            }

            return (pathData[nodeName] != null);
        }

        // This function purges the path of all data - used for re-pathing.
        public void Purge()
        {
            foreach (PathNode node in activeNodes)
            {
                // Nodes go back to the shared pool, so callers must drop any references they still
                // hold.
                PathNodePool.AddNode(node);
                pathData[node.getNodeName(ref GridReference)] = null;
            }
            activeNodes.Clear();
        }
    }
}

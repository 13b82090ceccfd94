/*
 * Hands out reusable AStarNode objects from a growing array and indexes them by the top-left
 * corner of their bounds. Request takes the next free slot, creates or clears its node, opens it
 * and records it in the index. Reset rewinds the slot counter and empties the index, so later
 * Requests reuse the same objects. Get and GetAll read only the index.
 */
using System;
using System.Collections.Generic;

using CoreUtil.ShardEngineMath;

namespace CoreUtil
{
    public class AStarNodePool
    {
        private static int c_BlockSize = 256;

        private Dictionary<Vec2, AStarNode> nodeLookup = new Dictionary<Vec2, AStarNode>();
        private AStarNode[] nodePoolArray;
        private int usedCount;

        public AStarNode Request(AARect2 _worldBounds, CollisionNode _parentNode,
                                 AStarNode _aStarParent,
                                 float _costG = 0, float _costH = 0)
        {
            if (nodePoolArray == null)
            {
                nodePoolArray = new AStarNode[c_BlockSize];
            }
            else if (usedCount >= nodePoolArray.Length)
            {
                // Grows in blocks of 256, so the 257th Request resizes the array from 256 to 512
                // slots.
                Array.Resize(ref nodePoolArray, nodePoolArray.Length + c_BlockSize);
            }

            if (nodePoolArray[usedCount] == null)
            {
                nodePoolArray[usedCount] = new AStarNode();
            }
            else
            {
                nodePoolArray[usedCount].Clear();
            }

            AStarNode retVal = nodePoolArray[usedCount];
            retVal.Open(_worldBounds, _parentNode, _aStarParent, _costG, _costH);

            usedCount += 1;

            // A second Request at the same top-left corner before Reset throws, since
            // Dictionary.Add rejects duplicate keys.
            nodeLookup.Add(_worldBounds.TopLeft, retVal);

            return retVal;
        }

        public void Reset()
        {
            usedCount = 0;
            nodeLookup.Clear();
        }

        public AStarNode Get(Vec2 _nodeLoc)
        {
            AStarNode retVal = null;
            // Leaves the result null when no node has been requested at this location since the
            // last Reset.
            nodeLookup.TryGetValue(_nodeLoc, out retVal);
            
            return retVal;
        }

        public IEnumerable<AStarNode> GetAll()
        {
            return nodeLookup.Values;
        }
    }
}

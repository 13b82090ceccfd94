/*
 * Holds one cell's data for an A* search: its state, world bounds, two costs, the AStarNode it was
 * reached from and a CollisionNode. Open fills every field and marks the node open, ReAssign later
 * swaps the previous node and first cost, and Close marks it closed. Equality and hashing use only
 * the top-left corner of the bounds, matching the key AStarNodePool indexes nodes by.
 */
using System;

using CoreUtil.ShardEngineMath;

namespace CoreUtil
{
    public class AStarNode
    {
        public enum State
        {
            Unused,
            Open,
            Closed,
        }

        private State stateVal;

        private AARect2 worldBounds;

        /// <summary>
        /// Both costs are stored exactly as the caller passes them; nothing here computes them.
        /// </summary>
        private float aStarCostG;
        private float aStarCostH;

        private AStarNode aStarParent;
        private CollisionNode parentNode;

        public State StateVal { get { return stateVal; } }
        public AARect2 WorldBounds { get { return worldBounds; } }
        public float AStarCostG { get { return aStarCostG; } }
        public float AStarCostH { get { return aStarCostH; } }
        public AStarNode AStarParent { get { return aStarParent; } }
        public CollisionNode ParentNode { get { return parentNode; } }

        #region BaseImplementations

        public bool Equals(AStarNode node)
        {
            if (node == null) { return false; }
            if (System.Object.ReferenceEquals(node, this)) { return true; }
            // Nodes at the same top-left corner are equal even if their sizes or costs differ.
            return node.worldBounds.TopLeft.Equals(this.WorldBounds.TopLeft);
        }

        public override bool Equals(Object obj)
        {
            AStarNode other = obj as AStarNode;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            return this.WorldBounds.TopLeft.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Only state and the CollisionNode link are reset; bounds, costs and the previous node
        /// stay until Open overwrites them.
        /// </summary>
        public void Clear()
        {
            stateVal = State.Unused;
            parentNode = null;
        }

        public void Open(AARect2 _worldBounds, CollisionNode _parentNode,
                         AStarNode _aStarParent,
                         float _costG, float _costH)
        {
            stateVal = State.Open;
            worldBounds = _worldBounds;
            parentNode = _parentNode;
            aStarCostG = _costG;
            aStarCostH = _costH;
            aStarParent = _aStarParent;
        }

        /// <summary>
        /// The second cost is kept, and the first drops to 0 if no value is passed.
        /// </summary>
        public void ReAssign(AStarNode _aStarParent, float _costG = 0)
        {
            aStarParent = _aStarParent;
            aStarCostG = _costG;
        }

        public void Close()
        {
            stateVal = State.Closed;
        }
    }
}

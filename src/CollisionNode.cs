/*
 * Builds a quadtree of collision nodes over world rectangles. Adding an entry walks down from a
 * node and splits leaves into four quadrants until the entry covers a whole leaf or the minimum
 * node size is reached, then records the entry there. Dynamic entries are keyed by object id and
 * permanent ones by permanent id, and each storing node is appended to the caller's reverse lookup
 * for that id; static entries only set flags. Removals clear a node's flags and ask the parent to
 * fold its children away once all are empty, and lookups descend by comparing a point with each
 * node's center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreUtil.ShardEngineMath;


namespace CoreUtil
{
	public class CollisionNode
	{
		public AARect2 WorldBounds;
		/// <summary>
		/// Largest height of the entries held here: raised by each add, recomputed by
		/// RecalculateHeight after a removal, and fixed at the maximum blocked height for static
		/// blocks.
		/// </summary>
		public float Height;
		public bool Blocked;
		/// <summary>
		/// Set by static entries, which are never stored; while it is set, removals leave Blocked
		/// and Height as they are.
		/// </summary>
		public bool StaticBlocked;

		private CollisionNode parent;
		/// <summary>
		/// Either null or exactly four quadrants, read at index xIndex * 2 + zIndex, where a
		/// coordinate below the center gives 0 and any other gives 1.
		/// </summary>
		private CollisionNode[] children;
		
		/// <summary>
		/// Created on the first add and set back to null when the last object is removed; each list
		/// holds every entry added for one object at this node.
		/// </summary>
		private Dictionary<UInt64, List<CollisionEntry>> dynamicCollisionEntries;  // { ObjectId, mobileCollisionEntry }
		private Dictionary<UInt32, List<CollisionEntry>> permanentCollisionEntries;  // { PermanentId, CollisionEntry }

		public Dictionary<UInt64, List<CollisionEntry>> DynamicCollisionEntries
		{
			get { return dynamicCollisionEntries; }
		}

		public Dictionary<UInt32, List<CollisionEntry>> PermanentCollisionEntries
		{
			get { return permanentCollisionEntries; }
		}

		/// <summary>
		/// Blocked and Height play no part here: a node counts as empty only with no static flag,
		/// no entries of either kind and no children, so a node that has children is never empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return !StaticBlocked
					&& (dynamicCollisionEntries == null || dynamicCollisionEntries.Count == 0)
					&& (permanentCollisionEntries == null || permanentCollisionEntries.Count == 0)
					&& children == null;
			}
		}

		/// <summary>
		/// Two nodes are equal when their bounds are equal, and the hash follows the bounds, so
		/// sets and dictionaries treat nodes covering the same rectangle as one.
		/// </summary>
		public bool Equals(CollisionNode node)
		{
			if (this == node) return true;
			return WorldBounds.Equals(node.WorldBounds);
		}

		public override bool Equals(object obj)
		{
			return WorldBounds.Equals(((CollisionNode)obj).WorldBounds);
		}

		public override int GetHashCode()
		{
			return WorldBounds.GetHashCode();
		}

		/// <summary>
		/// The parent link lets removals notify ancestors and lets WalkUp climb; null marks the
		/// root.
		/// </summary>
		public CollisionNode(CollisionNode _parent)
		{
			parent = _parent;
		}

		/// <summary>
		/// Precondition: _reverseDynamicLookup must already hold a list for _objectId, because the
		/// storing node is appended through the indexer. The permanent lookup is only passed on to
		/// PropagateCollision.
		/// </summary>
		public void AddDynamicCollisionEntry( UInt64 _objectId, CollisionEntry _entry,
											Dictionary<UInt64, List<CollisionNode>> _reverseDynamicLookup,
											Dictionary<UInt32, List<CollisionNode>> _reversePermanentLookup )
		{
			// The entry is stored here when it covers this whole leaf or the node is at minimum
			// size. A node with children that is fully covered still passes the entry down, so it
			// ends up on the leaves.
			if ((_entry.CollisionBounds.Contains(WorldBounds) && (children == null))
				|| WorldBounds.Width == CollisionPathMap.c_minNodeSize )
			{
				//Don't subdivide any more here, because all or some of it is blocked and we haven't subdivided on this branch yet
				//  If some of it is dynamically blocked and some of it has permanent blocks, then sub-divide
				//  If it is fully blocked hy a dynamic entry, then there is no need to subdivide
				if (dynamicCollisionEntries == null)
				{
					dynamicCollisionEntries = new Dictionary<ulong, List<CollisionEntry>>();
				}

				List<CollisionEntry> collisionEntries;
				if (!dynamicCollisionEntries.TryGetValue(_objectId, out collisionEntries))
				{
					collisionEntries = new List<CollisionEntry>();
					dynamicCollisionEntries.Add(_objectId, collisionEntries);
				}

				collisionEntries.Add(_entry);
				_reverseDynamicLookup[_objectId].Add(this);
				Blocked = true;
				Height = Math.Max(Height, _entry.Height);
			}
			else 
			{
				if (children == null)
				{
					//Find if this branch qualifies as a dynamic block
					var subNodes = WorldBounds.Subdivide();

					// containedArea counts the quadrants the entry touches; zero means the entry
					// misses this node and nothing changes.
					int containedArea = 0;
					bool[] containedNodes = new bool[4];
					int childIndex = 0;
					foreach (var subNode in subNodes)
					{
						if (subNode.Intersects(_entry.CollisionBounds))
						{
							++containedArea;
							containedNodes[childIndex] = true;
						}

						++childIndex;
					}

					if (containedArea > 0) //At least some of the collision region intersects our bounds
					{
						// Only the touched quadrants receive the entry and the others start empty.
						// The children keep Subdivide's order, and GetChild reads them at xIndex *
						// 2 + zIndex.
						children = new CollisionNode[4];
						childIndex = 0;
						foreach (var subNode in subNodes)
						{
							var newChild = new CollisionNode(this) { WorldBounds = subNode };

							if (containedNodes[childIndex])
							{
								newChild.AddDynamicCollisionEntry(_objectId, _entry, _reverseDynamicLookup, _reversePermanentLookup);
							}

							children[childIndex] = newChild;
							++childIndex;
						}
						// Before the split this leaf may have held entries covering its whole
						// area, so those are pushed to every leaf below it and this node is
						// cleared; otherwise the new leaves would not carry them.
						PropagateCollision(_reverseDynamicLookup, _reversePermanentLookup);
					}
					else
					{
						//Don't subdivide, because collision is outside this node
					}
				}
				else
				{
					//Have child nodes and we should propagate to them instead of subdividing here
					foreach (var subNode in children)
					{
						if (subNode.WorldBounds.Intersects(_entry.CollisionBounds))
						{
							subNode.AddDynamicCollisionEntry(_objectId, _entry, _reverseDynamicLookup, _reversePermanentLookup);
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors AddDynamicCollisionEntry step for step, but stores under the permanent id and
		/// needs _reversePermanentLookup to already hold a list for that id.
		/// </summary>
		public void AddPermanentCollisionEntry( UInt32 _permanentId, CollisionEntry _entry, 
											Dictionary<UInt64, List<CollisionNode>> _reverseDynamicLookup,
											Dictionary<UInt32, List<CollisionNode>> _reversePermanentLookup )
		{
			if ((_entry.CollisionBounds.Contains(WorldBounds) && (children == null))
				|| WorldBounds.Width == CollisionPathMap.c_minNodeSize)
			{
				if (permanentCollisionEntries == null)
				{
					permanentCollisionEntries = new Dictionary<uint, List<CollisionEntry>>();
				}

				List<CollisionEntry> collisionEntries;
				if (!permanentCollisionEntries.TryGetValue(_permanentId, out collisionEntries))
				{
					collisionEntries = new List<CollisionEntry>();
					permanentCollisionEntries.Add(_permanentId, collisionEntries);
				}

				collisionEntries.Add(_entry);
				_reversePermanentLookup[_permanentId].Add(this);
				Blocked = true;
				Height = Math.Max(Height, _entry.Height);
			}
			else
			{
				if (children == null)
				{
					//Find if this branch qualifies as a permanent block
					var subNodes = WorldBounds.Subdivide();

					int containedArea = 0;
					bool[] containedNodes = new bool[4];
					int childIndex = 0;
					foreach (var subNode in subNodes)
					{
						if (subNode.Intersects(_entry.CollisionBounds))
						{
							++containedArea;
							containedNodes[childIndex] = true;
						}

						++childIndex;
					}

					if (containedArea > 0) //At least some of the collision region intersects our bounds
					{
						children = new CollisionNode[4];
						childIndex = 0;
						foreach (var subNode in subNodes)
						{
							var newChild = new CollisionNode(this) { WorldBounds = subNode };

							if (containedNodes[childIndex])
							{
								newChild.AddPermanentCollisionEntry(_permanentId, _entry, _reverseDynamicLookup, _reversePermanentLookup);
							}

							children[childIndex] = newChild;
							++childIndex;
						}
						PropagateCollision(_reverseDynamicLookup, _reversePermanentLookup);
					}
					else
					{
						//Don't subdivide, because collision is outside this node
					}
				}
				else
				{
					//Have child nodes and we should propagate to them instead of subdividing here
					foreach (var subNode in children)
					{
						if (subNode.WorldBounds.Intersects(_entry.CollisionBounds))
						{
							subNode.AddPermanentCollisionEntry(_permanentId, _entry, _reverseDynamicLookup, _reversePermanentLookup);
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks nodes StaticBlocked with the maximum blocked height instead of storing the entry.
		/// A leaf wider than the minimum size splits only when the entry touches one to three
		/// quadrants; touching all four blocks the whole node without a split, and touching none
		/// does nothing.
		/// </summary>
		public void AddStaticCollisionEntry(StaticCollisionEntry _entry,
											Dictionary<UInt64, List<CollisionNode>> _reverseDynamicLookup,
											Dictionary<UInt32, List<CollisionNode>> _reversePermanentLookup)
		{
			// Stays 0 at minimum size and otherwise counts the touched quadrants; only a count of
			// 4 blocks this node itself below.
			int containedArea = 0;
			// Assume the _bounds are less than twice the size of the node resolution
			if (WorldBounds.Width > CollisionPathMap.c_minNodeSize) 
			{
				if (children == null)
				{
					var subNodes = WorldBounds.Subdivide();
					bool[] containedNodes = new bool[4];
					int childIndex = 0;
					foreach (var subNode in subNodes)
					{
						if (subNode.Intersects(_entry.Bounds))
						{
							++containedArea;
							containedNodes[childIndex] = true;
						}

						++childIndex;
					}

					//Short circuit these cases
					if (containedArea > 0 && containedArea < 4) // If it touches none or all of the sub nodes, then don't subdivide
					{
						children = new CollisionNode[4];
						childIndex = 0;
						foreach (var subNode in subNodes)
						{
							var newChild = new CollisionNode(this){ WorldBounds = subNode };

							if (containedNodes[childIndex])
							{
								newChild.AddStaticCollisionEntry(_entry, _reverseDynamicLookup, _reversePermanentLookup);
							}

							children[childIndex] = newChild;
							++childIndex;
						}
						PropagateCollision(_reverseDynamicLookup, _reversePermanentLookup);
					}
				}
				else
				{
					//Have child nodes and we should propagate to them instead of subdividing here
					foreach (var subNode in children)
					{
						if (subNode.WorldBounds.Intersects(_entry.Bounds))
						{
							subNode.AddStaticCollisionEntry(_entry, _reverseDynamicLookup, _reversePermanentLookup);
							++containedArea;
						}
					}
				}
			}

			//Need to check this here because new children may contain more hashes after subdividing
			if (containedArea == 4 || WorldBounds.Width == CollisionPathMap.c_minNodeSize) 
			{
				// Reached when all four quadrants are touched, in which case no split happens. On
				// the existing-children path, it is reached when the entry reaches all four
				// children.
				StaticBlocked = true;
				Blocked = true;
				Height = CollisionPathMap.c_maxBlockedHeight; 
			}
		}

		/// <summary>
		/// True only when there are no permanent entries and exactly one object, the given one, has
		/// dynamic entries here; StaticBlocked and children are not checked.
		/// </summary>
		public bool IsOnlyCollisionEntry(UInt64 _targetObjectId)
		{
			if( permanentCollisionEntries != null && permanentCollisionEntries.Count > 0 )
			{
				return false;
			}
			else
				return dynamicCollisionEntries != null && dynamicCollisionEntries.Count == 1 && dynamicCollisionEntries.ContainsKey( _targetObjectId );
		}

		/// <summary>
		/// Drops every entry of the object at this node at once and returns whether any existed;
		/// the reverse lookup lists are not touched here.
		/// </summary>
		public bool RemoveDynamicCollisionEntry(UInt64 _objectId)
		{
			if (dynamicCollisionEntries == null) return false;

			var success = dynamicCollisionEntries.Remove(_objectId);

			if ( success && dynamicCollisionEntries.Count == 0)
			{
				// The emptied dictionary is set to null, so IsEmpty and the parent's OnChildEmpty
				// check see no dynamic entries.
				dynamicCollisionEntries = null;
				if (!StaticBlocked
					&& (permanentCollisionEntries == null || permanentCollisionEntries.Count == 0))
				{
					Blocked = false;
					Height = 0;

					//Always remove leaf nodes here
					if (children == null && parent != null)
					{
						// The parent may then drop all four children if each is empty, and that
						// can cascade toward the root.
						parent.OnChildEmpty();
					}
				}
			}

			// Still blocked means other entries remain, so Height is rebuilt from them: with
			// entries of heights 2 and 5, removing the 5 leaves Height at 2.
			if (success && Blocked && !StaticBlocked)
			{
				RecalculateHeight();
			}

			return success;
		}

		/// <summary>
		/// Same steps as RemoveDynamicCollisionEntry, with the roles of the two dictionaries
		/// swapped.
		/// </summary>
		public bool RemovePermanentCollisionEntry(UInt32 _permanentId)
		{
			bool success = false;
			if (permanentCollisionEntries != null)
			{
				success = permanentCollisionEntries.Remove(_permanentId);
			}

			if (success && permanentCollisionEntries.Count == 0)
			{
				permanentCollisionEntries = null;
				if (!StaticBlocked
					&& (dynamicCollisionEntries == null || dynamicCollisionEntries.Count == 0))
				{
					Blocked = false;
					Height = 0;

					//Always remove leaf notes here
					if (children == null && parent != null)
					{
						parent.OnChildEmpty();
					}
				}
			}

			if (success && Blocked && !StaticBlocked)
			{
				RecalculateHeight();
			}

			return success;
		}

		/// <summary>
		/// Unlike the single removals, Clear keeps the emptied dictionary instead of setting it to
		/// null, which IsEmpty still treats as empty through its Count check. The flag reset and
		/// the parent notice run even when nothing was removed.
		/// </summary>
		public void RemoveAllPermanentEntries()
		{
			if (permanentCollisionEntries != null)
			{
				permanentCollisionEntries.Clear();
			}

			if (!StaticBlocked
				&& (dynamicCollisionEntries == null || dynamicCollisionEntries.Count == 0))
			{
				Blocked = false;
				Height = 0;

				//Always remove leaf nodes here
				if (children == null && parent != null)
				{
					parent.OnChildEmpty();
				}
			}

			if (Blocked && !StaticBlocked)
			{
				RecalculateHeight();
			}
		}

		/// <summary>
		/// Called by a child that has just become empty. It folds the four children away only when
		/// all of them are empty, and then, if this node holds nothing itself, resets its flags and
		/// repeats the check one level up.
		/// </summary>
		public void OnChildEmpty()
		{
			bool empty = true;

			if (children != null)
			{
				for (int i = 0; i < children.Length; ++i)
				{
					if (!children[i].IsEmpty)
					{
						empty = false;
						break;
					}
				}

				if (empty)
				{
					children = null;
					if (!StaticBlocked
						&& (dynamicCollisionEntries == null || dynamicCollisionEntries.Count == 0)
						&& (permanentCollisionEntries == null || permanentCollisionEntries.Count == 0))
					{
						Blocked = false;
						Height = 0;

						//Always remove leaf notes here
						if (children == null && parent != null)
						{
							parent.OnChildEmpty();
						}
					}
				}
			}
		}

		/// <summary>
		/// A point on a center line goes to the higher quadrant, and a point outside the bounds
		/// still maps to the nearest quadrant through these comparisons.
		/// </summary>
		public CollisionNode GetChild(Vec2 _loc)
		{
			if (children != null)
			{
				int xIndex = _loc.X < WorldBounds.Center.X ? 0 : 1;
				int zIndex = _loc.Z < WorldBounds.Center.Z ? 0 : 1;

				return GetChild(xIndex, zIndex);
			}

			return null;
		}

		/// <summary>
		/// Descends one level only, and returns this node when it is a leaf.
		/// </summary>
		public CollisionNode FindChildNode(Vec2 _loc)
		{
			var childNode = GetChild(_loc);
			if (childNode == null)
			{
				return this;
			}

			return childNode;
		}

		/// <summary>
		/// Follows the point down to the deepest node, so the result is always a leaf.
		/// </summary>
		public CollisionNode FindLeafNode(Vec2 _loc)
		{
			var childNode = GetChild(_loc);

			if ( childNode != null )
			{
				return childNode.FindLeafNode( _loc );
			}
			
			return this;
		}

		/// <summary>
		/// Visits this node and then each ancestor up to the root, stopping as soon as the callback
		/// returns false.
		/// </summary>
		public void WalkUp(Func<CollisionNode, bool> _callback)
		{
			//Return false to stop the walk
			if (!_callback(this))
			{
				return;
			}

			if (parent != null)
			{
				parent.WalkUp(_callback);
			}
		}

		/// <summary>
		/// Visits nodes from this one down the path toward the point, stopping at a leaf or when
		/// the callback returns false.
		/// </summary>
		public void WalkDown(Vec2 _loc, Func<CollisionNode, bool> _callback)
		{
			//Return false to stop the walk
			if (!_callback(this))
			{
				return;
			}

			var child = GetChild(_loc);
			if (child != null)
			{
				child.WalkDown(_loc, _callback);
			}
		}

		/// <summary>
		/// Pre-order visit of this node and every descendant.
		/// </summary>
		public void ForEach(Action<CollisionNode> _callback)
		{
			_callback(this);

			if (children != null)
			{
				foreach (var child in children)
				{
					child.ForEach(_callback);
				}
			}
		}

		/// <summary>
		/// The callback runs only for nodes lying wholly inside _bounds, but descent follows every
		/// child that merely intersects them, so a contained node and all its contained descendants
		/// are visited.
		/// </summary>
		public void ForEach(AARect2 _bounds, Action<CollisionNode> _callback)
		{
			if (_bounds.Contains(WorldBounds))
				_callback(this);

			if (children != null)
			{
				foreach ( var node in children.Where( item => item.WorldBounds.Intersects( _bounds )))
				{
					node.ForEach( _bounds, _callback );
				}
			}
		}
		
		/// <summary>
		/// Calls back only for nodes without children, in child index order.
		/// </summary>
		public void ForEachLeaf(Action<CollisionNode> _callback)
		{
			if (children == null)
			{
				_callback(this);
				return;
			}

			foreach (var child in children)
			{
				child.ForEachLeaf(_callback);
			}
		}

		/// <summary>
		/// Finds a square around _loc that is free of the given mobile entries. It starts from this
		/// node's bounds, or from a grid cell of _maxSize when the node is wider, then halves
		/// toward _loc until nothing intersects. It returns false with UnitCube when even the
		/// minimum-size cell is occupied.
		/// </summary>
		public bool GetPathNodeBounds(Vec2 _loc, IEnumerable<MobileCollisionEntry> _mobileEntries, float _maxSize, out AARect2 _nodeBounds)
		{
			AARect2 nodeBounds = WorldBounds;
			//If the max width is smaller than this node, then subdivide this node 
			if (WorldBounds.Width > _maxSize)
			{
				// Flooring aligns the cell to multiples of _maxSize, negative positions included:
				// with _maxSize 4, X 13 gives 12 and X -1 gives -4.
				float x = (float)Math.Floor(_loc.X / _maxSize) * (_maxSize);
				float z = (float)Math.Floor(_loc.Z / _maxSize) * (_maxSize);
				nodeBounds = new AARect2(x, z, _maxSize, _maxSize);
			}

			// With no entry list at all the start square is returned as free; null items inside
			// the list are skipped.
			if (_mobileEntries != null)
			{
				while (true)
				{
					bool isEmpty = true;
					foreach (var mobileEntry in _mobileEntries)
					{
						if (mobileEntry != null && mobileEntry.IntersectsAARect(nodeBounds))
						{
							isEmpty = false;
							break;
						}
					}
					if (isEmpty)
					{
						_nodeBounds = nodeBounds;
						return true;
					}

					//Break of the loop and return the last nodes we checked
					if (nodeBounds.Width <= CollisionPathMap.c_minNodeSize)
					{
						break;
					}

					//Recalculate the AARect containing the location
					int xIndex = _loc.X < nodeBounds.Center.X ? 0 : 1;
					int zIndex = _loc.Z < nodeBounds.Center.Z ? 0 : 1;

					// Takes the quadrant at index xIndex * 2 + zIndex, the same layout GetChild
					// uses.
					nodeBounds = nodeBounds.Subdivide().ElementAt(xIndex * 2 + zIndex);
				}

				_nodeBounds = AARect2.UnitCube;
				return false;
			}
			else
			{
				_nodeBounds = nodeBounds;
				return true;
			}
		}

		/// <summary>
		/// Scans every stored entry of both kinds for the largest height, starting at 0, so heights
		/// below 0 give 0.
		/// </summary>
		private void RecalculateHeight()
		{
			if (StaticBlocked)
			{
				Height = CollisionPathMap.c_maxBlockedHeight;
				return;
			}
			Height = 0;

			if (dynamicCollisionEntries != null)
			{
				foreach (var collEntryList in dynamicCollisionEntries.Values)
				{
					foreach (var collEntry in collEntryList)
					{
						if (collEntry.Height > Height)
						{
							Height = collEntry.Height;
						}
					}
				}
			}
			if (permanentCollisionEntries != null)
			{
				foreach (var collEntryList in permanentCollisionEntries.Values)
				{
					foreach (var collEntry in collEntryList)
					{
						if (collEntry.Height > Height)
						{
							Height = collEntry.Height;
						}
					}
				}
			}
		}

		private CollisionNode GetChild(int _xIndex, int _zIndex)
		{
			if (children == null)
			{
				return null;
			}

			return children[_xIndex * 2 + _zIndex];
		}

		/// <summary>
		/// Moves this node's own entries and flags down to every leaf under it and then clears them
		/// here, so content is held only at leaves. IsEmpty is false whenever children exist, so
		/// this runs after every split; with nothing held here, the leaves gain no entries and keep
		/// their flags.
		/// </summary>
		private void PropagateCollision(Dictionary<UInt64, List<CollisionNode>> _reverseDynamicLookup,
											Dictionary<UInt32, List<CollisionNode>> _reversePermanentLookup)
		{
			//If this is not empty and it has children, then propagate ourselves (and mark ourself as empty)
			if (!IsEmpty && children != null)
			{
				ForEachLeaf(node => 
				{
					if (dynamicCollisionEntries != null)
					{
						if(node.dynamicCollisionEntries == null)
						{
							node.dynamicCollisionEntries = new Dictionary<UInt64, List<CollisionEntry>>();
						}
						foreach (var entryList in dynamicCollisionEntries)
						{
							// Each leaf keeps its own list, joined to any entries it already holds
							// for the same object.
							List<CollisionEntry> entries;
							if (!node.dynamicCollisionEntries.TryGetValue(entryList.Key, out entries))
							{
								node.dynamicCollisionEntries[entryList.Key] = entries = new List<CollisionEntry>();
								// A leaf joins the reverse lookup only when it first gets this id,
								// so a leaf that already received the object during the current
								// add is not listed twice.
								_reverseDynamicLookup[entryList.Key].Add(node);
							}
							entries.AddRange(entryList.Value);
						}
					}
					if (permanentCollisionEntries != null)
					{
						if(node.permanentCollisionEntries == null)
						{
							node.permanentCollisionEntries = new Dictionary<uint,List<CollisionEntry>>();
						}
						foreach (var entryList in permanentCollisionEntries)
						{
							List<CollisionEntry> entries;
							if (!node.permanentCollisionEntries.TryGetValue(entryList.Key, out entries))
							{
								node.permanentCollisionEntries[entryList.Key] = entries = new List<CollisionEntry>();
								_reversePermanentLookup[entryList.Key].Add(node);
							}
							entries.AddRange(entryList.Value);
						}
					}
					// Flags are OR-ed and the height is maxed, so a leaf keeps whatever the new
					// entry already gave it.
					node.StaticBlocked = node.StaticBlocked || StaticBlocked;
					node.Blocked = node.Blocked || Blocked;
					node.Height = Math.Max(node.Height, Height);
				});

				dynamicCollisionEntries = null;
				permanentCollisionEntries = null;
				StaticBlocked = false;
				Blocked = false;
				Height = 0;
			}
		}
	}
}

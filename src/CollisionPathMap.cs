/*
 * Keeps a tree of CollisionNode cells over a square world area, fills it with static rectangles
 * from XML or a map generator plus dynamic and permanent entries keyed by id, and answers queries
 * on it: blocking at a point, line of sight, how far a straight move gets, and grid paths. PathTo
 * turns the start and end points into pooled AStarNode cells through GetPathNodeAtLoc and runs the
 * best-first SearchB. SearchB finds each cell's neighbours by sampling just outside its border,
 * and PathTo then walks AStarParent links back into waypoints. The search state (open set, node
 * pool, end cell, destination, heuristic cap and a small node cache) lives in fields, so calls on
 * one instance must not overlap, and PathTo resets most of it when it starts. Two reverse lookups
 * map each id to the nodes holding its entries, so removal by id visits only those nodes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CoreUtil.MapGen;
using CoreUtil.ShardEngineMath;
using ShardsXML.CollisionData;

namespace CoreUtil
{
    public class CollisionPathMap
    {
        /// <summary>
        /// Maps the corners of a local box into world space: each corner is multiplied by
        /// _objectScale first, then by rotateMat * translateMat, and a Rect3 is built from the
        /// results. All three rotation angles are negated before the matrix is built. The result
        /// array has room for eight points, one per box corner.
        /// </summary>
        public static Rect3 GetWorldCollisionBounds(Vec3 _objectPosition, Vec3 _objectRotation, Vec3 _objectScale, Rect3 _localBounds)
        {
            //noting on scaling shadow models: Can only scale on the X and Y axes for now.
            //Do it before the transforms and after (double scaling) to the unity build for scaling

            var translateMat = Mat4.NewTranslate(_objectPosition.X,_objectPosition.Y,_objectPosition.Z);

            // Visual (XML) collision uses this minus degrees conversion whereas the TransformHelper
            // class always uses positive 360 degree convention.
            var rotateMat = Mat4.NewRotateByDegrees(-_objectRotation.X, -_objectRotation.Y, -_objectRotation.Z);

            // The product order decides whether rotation acts before or after the offset; swapping
            // the operands changes where rotated objects land.
            var finalTransformMat = rotateMat * translateMat;

            var transformedPoints = new Vec3[8];
            for( int pointIndx = 0; pointIndx < _localBounds.Points.Length; ++pointIndx)
            {
                // Scale is applied to the local corner before the matrix, so it stretches along
                // the object's own axes rather than world axes.
                transformedPoints[pointIndx] = finalTransformMat * ( _localBounds.Points[pointIndx] * _objectScale );
            }

            return new Rect3( transformedPoints );
        }

        /// <summary>
        /// Pool of AStarNode cells for the current search, looked up by each cell's top-left
        /// corner; PathTo calls Reset on it before every search.
        /// </summary>
        private readonly AStarNodePool             nodePool     = new AStarNodePool();
        /// <summary>
        /// Open set read by SearchB: cells found but not yet expanded. Because it is a field,
        /// PathTo clears it on every exit after the search starts.
        /// </summary>
        private readonly HashSet<AStarNode>        openNodes    = new HashSet<AStarNode>();
        /// <summary>
        /// Small cache of tree nodes that GetNodeAt and the CollisionNode overload of CheckLoc scan
        /// linearly before falling back to a descent from the root; PathTo seeds it with the nodes
        /// around both ends and the query methods clear it.
        /// </summary>
        private readonly HashSet<CollisionNode>    cachedNodes  = new HashSet<CollisionNode>();
        /// <summary>
        /// Target cell of the current search; SearchB stops once it appears among the cells an
        /// expansion produces.
        /// </summary>
        private          AStarNode                 endPathNode;
        private          Vec2                      sourcePos2;
        /// <summary>
        /// Destination read by CheckLoc for the heuristic; PathTo may move it to a nearby passable
        /// spot or to the point a clipped straight move reaches.
        /// </summary>
        private          Vec2                      destPos2;
        private          int                       closedCount;
        private          Vec2                      mapExtents   = Vec2.Zero;
        /// <summary>
        /// Cap on the heuristic: CheckLoc never creates a cell whose centre is farther than this
        /// from destPos2, which bounds how far the search spreads.
        /// </summary>
        private          float                     maxHValue;
        private          CollisionNode             rootNode;
        /// <summary>
        /// Result and pooled nodes of the last PathTo call, kept for inspection.
        /// </summary>
        private          Vec2[]                    lastPath;
        private          IEnumerable<AStarNode>    lastNodes;

        /// <summary>
        /// Reverse lookup from a dynamic object id to the tree nodes holding its entries; the Add
        /// methods create the list and hand both lookups to the tree insert, and the Remove methods
        /// use it to visit just those nodes.
        /// </summary>
        private Dictionary<ulong, List<CollisionNode>> ReverseDynamicEntryLookup = new Dictionary<ulong, List<CollisionNode>>();
        private Dictionary<uint, List<CollisionNode>> ReversePermanentEntryLookup = new Dictionary<uint, List<CollisionNode>>();

        /// <summary>
        /// Largest side a path cell may take; passed to GetPathNodeBounds.
        /// </summary>
        public const float c_maxNodeSize = 2.0f;
        /// <summary>
        /// Grid step: neighbour sampling, nearest-spot probing and segment clipping all move in
        /// multiples of this, and half of it is the offset at which borders are sampled.
        /// </summary>
        public const float c_minNodeSize = 0.5f;
        public const float c_maxBlockedHeight = 2.0f;
        /// <summary>
        /// Straight-line distance limit for PathTo; it is static but not const, so changing it
        /// affects every map at run time.
        /// </summary>
        public static int c_maxPathDistance = 50;
        /// <summary>
        /// Rounds the larger extent up to a power of two and centres a square root cell of that
        /// side on the origin. Example: extents 300 by 200 take 300; log2 of 300 is about 8.23,
        /// rounded up to 9, so the side is 512 and the root spans -256 to 256 on both axes.
        /// </summary>
        public CollisionPathMap(Vec2 _mapExtents)
        {
            // Uses a binary tree to pathfind on the area of the given extents (if collision data is not loaded, the map will be unblocked).
            // Also capable of a HUGE pathing area if precision is not necessary (such as a server unaware of visuals).
            int pow2 = (int)(_mapExtents.X > _mapExtents.Z ? _mapExtents.X : _mapExtents.Z);
            pow2 = (int)Math.Pow(2, Math.Ceiling( Math.Log( pow2 ) / Math.Log( 2 ) ));
            rootNode = new CollisionNode(null)
            {
                WorldBounds = new AARect2(-pow2 / 2, -pow2 / 2, pow2, pow2)
            };
        }

        /// <summary>
        /// Reads a StaticCollisionData document and inserts one StaticCollisionEntry per item into
        /// the tree. Coordinates are parsed with the invariant culture, so a decimal point is
        /// expected whatever the machine locale. Items that fail to parse are logged and skipped,
        /// and the rest of the file still loads.
        /// </summary>
        public void LoadStaticCollisionData(Stream xmlStream, AARect2? outerBounds = null)
        {
            var collisionDataSerializer = new XmlSerializer(typeof(StaticCollisionData));

            using( XmlReader reader = XmlReader.Create(xmlStream) )
            {
                var deserializedCollisionData = collisionDataSerializer.Deserialize(reader) as StaticCollisionData;

                foreach( var node in deserializedCollisionData.Items )
                {
                    float x1, x2, y1, y2;
                    if( float.TryParse(node.x1, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out x1) &&
                        float.TryParse(node.x2, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out x2) &&
                        float.TryParse(node.y1, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out y1) &&
                        float.TryParse(node.y2, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out y2))
                    {
                        // x1,y1 is one corner and x2,y2 the opposite one; e.g. x1=2, x2=5, y1=1,
                        // y2=3 gives a 3 by 2 rectangle at (2,1). The y values become the map's
                        // second axis.
                        float width     = x2 - x1;
                        float height    = y2 - y1;
                        AARect2 bounds = new AARect2(x1, y1, width, height);

                        // With outerBounds set, only rectangles touching that area are inserted;
                        // without it everything loads.
                        if ( outerBounds == null || bounds.Intersects(outerBounds.Value) )
                        {
                            StaticCollisionEntry entry = new StaticCollisionEntry()
                                {
                                    Bounds = bounds
                                };

                            rootNode.AddStaticCollisionEntry(entry, ReverseDynamicEntryLookup, ReversePermanentEntryLookup);
                        }
                    }
                    else
                    {
                        // A null field is printed as NULL so the message still shows which values
                        // were present.
                        ShardEngineDebug.DebugLog(TraceEventType.Error, "[CollisionPathMap::LoadStaticCollisionData] Failed to parse static collision node [" + (node.x1 != null ? node.x1 : "NULL") + "," + (node.x2 != null ? node.x2 : "NULL") + "," + (node.y1 != null ? node.y1 : "NULL") + "," + (node.y2 != null ? node.y2 : "NULL"));
                    }
                }
            }
        }

        /// <summary>
        /// Same insertion and outerBounds filtering as LoadStaticCollisionData, but the rectangles
        /// come ready-made from the generator, so no parsing or error logging is needed.
        /// </summary>
        public void LoadStaticCollisionFromGeneratedMap( Generator generator, AARect2? outerBounds = null)
        {
            foreach (AARect2 bounds in generator.GetStaticCollision())
            {
                if (outerBounds == null || bounds.Intersects(outerBounds.Value))
                {
                    StaticCollisionEntry entry = new StaticCollisionEntry()
                        {
                            Bounds = bounds
                        };

                    rootNode.AddStaticCollisionEntry(entry, ReverseDynamicEntryLookup, ReversePermanentEntryLookup);
                }
            }
        }

        public virtual void AddDynamicCollisionEntry(ulong _objectId, CollisionEntry _entry)
        {
            // The id's list is created before the tree insert, which receives both lookups; adding
            // more entries for an id reuses the existing list.
            if (!ReverseDynamicEntryLookup.ContainsKey(_objectId))
            {
                ReverseDynamicEntryLookup.Add(_objectId, new List<CollisionNode>());
            }

            rootNode.AddDynamicCollisionEntry(_objectId, _entry, ReverseDynamicEntryLookup, ReversePermanentEntryLookup);
        }

        public virtual void AddPermanentCollisionEntry(uint _permanentId, CollisionEntry _entry)
        {
            if (!ReversePermanentEntryLookup.ContainsKey(_permanentId))
            {
                ReversePermanentEntryLookup.Add(_permanentId, new List<CollisionNode>());
            }

            rootNode.AddPermanentCollisionEntry(_permanentId, _entry, ReverseDynamicEntryLookup, ReversePermanentEntryLookup);
        }

        /// <summary>
        /// Removes the object's dynamic entries from each node listed for it, then drops the id. An
        /// unknown id does nothing.
        /// </summary>
        public virtual void RemoveCollisionEntriesForObject(ulong _objectId, Vec2 _objectPos)
        {
            List<CollisionNode> list;
            if (ReverseDynamicEntryLookup.TryGetValue(_objectId, out list))
            {
                foreach (var node in list)
                {
                    node.RemoveDynamicCollisionEntry(_objectId);
                }
                // Dropping the key means a later add for this id starts with a fresh, empty list.
                ReverseDynamicEntryLookup.Remove(_objectId);
            }
        }

        /// <summary>
        /// Permanent counterpart of RemoveCollisionEntriesForObject, keyed by the uint permanent id
        /// and using ReversePermanentEntryLookup.
        /// </summary>
        public virtual void RemoveCollisionEntriesForPermanentObject(uint _permanentId, Vec2 _objectPos)
        {
            List<CollisionNode> list;
            if (ReversePermanentEntryLookup.TryGetValue(_permanentId, out list))
            {
                foreach (var node in list)
                {
                    node.RemovePermanentCollisionEntry(_permanentId);
                }
                ReversePermanentEntryLookup.Remove(_permanentId);
            }
        }

        /// <summary>
        /// Clears permanent entries in every node ForEach visits within _area;
        /// ReversePermanentEntryLookup is not changed here.
        /// </summary>
        public virtual void RemoveAllPermanentEntries(AARect2 _area)
        {
            rootNode.ForEach(_area, (node) => node.RemoveAllPermanentEntries());
        }

        /// <summary>
        /// Walks from the root toward _loc and keeps the StaticBlocked node it reaches; the
        /// callback returns false on that node. The returned entry carries that node's whole
        /// bounds, not the loaded rectangle, and null comes back when no visited node is statically
        /// blocked.
        /// </summary>
        public StaticCollisionEntry? GetStaticCollisionEntryForLoc(Vec3 _loc)
        {
            CollisionNode staticNode = null;
            rootNode.WalkDown(new Vec2(_loc), delegate(CollisionNode item)
                {
                    if( item.StaticBlocked )                    
                    {
                        staticNode = item;
                    }
                    return !item.StaticBlocked;
                }
            );

            if( staticNode == null )
                return null;

            return new StaticCollisionEntry()
                {
                    Bounds = staticNode.WorldBounds
                };
        }

        /// <summary>
        /// The callback returns true for each node, and entries are collected from every node
        /// visited on the way down, not only the leaf; each entry is paired with its object id.
        /// </summary>
        public List<KeyValuePair<ulong, CollisionEntry>> GetDynamicCollisionEntriesForLoc(Vec3 _loc)
        {
            List<KeyValuePair<ulong, CollisionEntry>> entries = new List<KeyValuePair<ulong, CollisionEntry>>();

            rootNode.WalkDown( new Vec2(_loc),
                delegate( CollisionNode item )
                    {
                        if( item.DynamicCollisionEntries != null )
                        {
                            foreach(var entryList in item.DynamicCollisionEntries )
                            {
                                entries.AddRange(entryList.Value.Select( entry => new KeyValuePair<ulong, CollisionEntry>(entryList.Key, entry)));
                            }
                        }
                        return true;
                    }
            );

            return entries;
        }

        /// <summary>
        /// Permanent counterpart of GetDynamicCollisionEntriesForLoc: gathers entries from each
        /// visited node and pairs them with their permanent ids.
        /// </summary>
        public List<KeyValuePair<uint, CollisionEntry>> GetPermanentCollisionEntriesForLoc(Vec3 _loc)
        {
            List<KeyValuePair<uint, CollisionEntry>> entries = new List<KeyValuePair<uint, CollisionEntry>>();

            rootNode.WalkDown(new Vec2(_loc),
                delegate (CollisionNode item)
                {
                    if (item.PermanentCollisionEntries != null)
                    {
                        foreach (var entryList in item.PermanentCollisionEntries)
                        {
                            entries.AddRange(entryList.Value.Select(entry => new KeyValuePair<uint, CollisionEntry>(entryList.Key, entry)));
                        }
                    }
                    return true;
                }
            );

            return entries;
        }

        /// <summary>
        /// Returns waypoints toward _destPos, or null when the source lies outside the root, the
        /// straight distance exceeds c_maxPathDistance, the start or end has no path cell, or the
        /// search fails. The array holds centres of intermediate cells followed by the destination;
        /// neither the source nor the start cell's centre is in it. _findNearestLocation lets a
        /// blocked destination be swapped for a nearby passable spot, and _pathAsCloseAsPossible
        /// returns a partial path when no full one exists.
        /// </summary>
        public Vec2[] PathTo(Vec3 _sourcePos, Vec3 _destPos, MobileCollisionEntry[] _mobileEntries, bool _findNearestLocation, bool _pathAsCloseAsPossible=false, int _findNearestLocationThreshold = 3)
        {
            lastNodes = null;
            lastPath = null;
            // Debug results and the node pool are cleared before any early return, so even a
            // rejected request leaves no previous path in lastPath.
            nodePool.Reset();
            closedCount = 0;
            sourcePos2 = new Vec2(_sourcePos);
            destPos2 = new Vec2(_destPos);

            // Don't do pathing calculations if we're starting a path outside the world bounds, or the map isn't set
            if (sourcePos2.X < rootNode.WorldBounds.Left ||
                sourcePos2.X > rootNode.WorldBounds.Right ||
                sourcePos2.Z < rootNode.WorldBounds.Top ||
                sourcePos2.Z > rootNode.WorldBounds.Bottom)
            {
                return null;
            }

            // Too far distance to be attempting a path
            var pathDist = sourcePos2.Distance(destPos2);
            // Example: with the default limit of 50, a target 60 units away is refused without
            // touching the tree.
            if (pathDist > c_maxPathDistance)
            {
                return null;
            }

            var startPathNode = GetPathNodeAtLoc(sourcePos2, null);  // No mobiles on first node since anything that would block was likely intended by the player to pass thru (IE, LoS)
            // Null means the source point lies in a blocked node or GetPathNodeBounds found no
            // cell there.
            if (startPathNode == null)
            {
                return null;
            }

            // The end cell does consider mobiles, so a destination occupied by another mobile
            // counts as blocked.
            endPathNode = GetPathNodeAtLoc(destPos2, _mobileEntries);
            if (endPathNode == null)
            {
                if (_findNearestLocation)
                {
                    // On success destPos2 is replaced by the probed spot, so the path ends there
                    // rather than at _destPos.
                    endPathNode = GetNearestPassableNode(sourcePos2, destPos2, _mobileEntries, out destPos2, _findNearestLocationThreshold);
                }

                if (endPathNode == null)
                {
                    return null;
                }
            }

            // Start and end share a pooled cell, so the path is just the destination.
            if (startPathNode.Equals(endPathNode))
            {
                lastPath = new[] { destPos2 };
                return lastPath;
            }

            // Seeding the cache with the ParentNode nodes of both ends lets GetNodeAt answer
            // samples there without a descent from the root.
            cachedNodes.Add(startPathNode.ParentNode);
            cachedNodes.Add(endPathNode.ParentNode);

            // Heuristic cap: c_maxPathDistance, or twice the straight distance if that is larger.
            // With the default 50, a 10-unit request gets 50 and a 40-unit request gets 80.
            maxHValue = Math.Max(c_maxPathDistance, pathDist * 2);

            // Only the start is opened; SearchB takes its cells from openNodes.
            openNodes.Add(startPathNode);

            bool success = SearchB(startPathNode, _mobileEntries);
            if (!success)
            {
                // With no pooled node that has a parent, not one step leads from the start, so
                // that fails like any other search.
                if (_pathAsCloseAsPossible && nodePool.GetAll().Any(item => item.AStarParent != null))
                {
                    // Pool order decides the pick: the first pooled node with a parent becomes the
                    // new end, not necessarily the one nearest the target, and the destination
                    // becomes where a straight move from its centre toward the old destination
                    // stops.
                    lastNodes = nodePool.GetAll();
                    foreach (var item in lastNodes)
                    {
                        if (item.AStarParent != null)
                        {
                            destPos2 = EvaluatePathSegment(item.WorldBounds.Center, destPos2);
                            endPathNode = item;
                            break;
                        }
                    }
                }
                else
                {
                    // A failed search clears the shared open set and cache before returning null.
                    lastPath = null;
                    openNodes.Clear();
                    cachedNodes.Clear();
                    return null;
                }
            }
            // Leftover open cells would be taken up as candidates by the next search, since
            // SearchB reads this field.
            openNodes.Clear();
            var path = new LinkedList<Vec2>();

            var end = destPos2;

            path.AddFirst(destPos2);

            var curPathNode = endPathNode;
            // Walks AStarParent links from the end back to the start, prepending each cell centre
            // passed. Trace for the chain S, A, E: the first pass sees E, sets end to A's centre
            // and adds nothing; the second sees A, prepends A's centre, sets end to S's centre and
            // stops at S, giving [A centre, destination]. When E's parent is S the loop runs once
            // and only the destination remains.
            do
            {
                Vec2 parent = curPathNode.WorldBounds == startPathNode.WorldBounds ? sourcePos2 : curPathNode.AStarParent.WorldBounds.Center;
                // The first pass adds nothing because end still equals destPos2, which already
                // heads the list.
                if (end != destPos2)
                {
                    path.AddFirst(end);
                }

                end = parent;
                curPathNode = curPathNode.AStarParent;
            } while (!ReferenceEquals(curPathNode, startPathNode));

            cachedNodes.Clear();

            // Keep this for debugging AStar nodes later...
            lastNodes = nodePool.GetAll();

            lastPath = path.ToArray();
            return lastPath;
        }
        /// <summary>
        /// Returns how far a straight move from _start toward _end can go. The nearest intercept
        /// with a blocked cell along the segment pulls the target back, or refuses the move when it
        /// lies within c_minNodeSize of _start. With _mobileEntries the target is then approached
        /// in steps until a circle of radius c_minNodeSize would touch a mobile other than
        /// _targetObjectId. A shortened target that lands in a blocked cell yields _start.
        /// </summary>
        public Vec2 EvaluatePathSegment(Vec2 _start, Vec2 _end, ulong _targetObjectId = 0, MobileCollisionEntry[] _mobileEntries = null)
        {
            using (new DebugLogScope("gameplay")) // Note: This is an expensive call due to GetIntersectingCollisionNodes, which in turn crawls the tree just to determine a limited number of collision nodes
            {
                Vec2     newDest     = Vec2.Zero;
                float    bestDist    = float.MaxValue;
                
                foreach (var node in GetIntersectingCollisionNodes(_start, _end))
                {
                    if (node != null)
                    {
                        if (node.Blocked)
                        {
                            Vec2 interceptPoint;
                            if (node.WorldBounds.GetNearestIntersectPoint(_start, _end, out interceptPoint))
                            {
                                // Squared distances keep the ordering without a square root;
                                // bestDist stays float.MaxValue when nothing blocked is hit.
                                float interceptDist = _start.DistanceSquared(interceptPoint);
                                if (interceptDist < bestDist)
                                {
                                    bestDist = interceptDist;
                                    newDest = interceptPoint;
                                }
                            }
                        }
                    }
                }
                cachedNodes.Clear();

                // If a block was hit, targetDest is moved to a point c_minNodeSize off the
                // intercept, along the angle YAngleTo gives toward _start. Example: start (0,0),
                // end (10,0), intercept (4,0) gives a squared distance of 16, so the target lies
                // 0.5 from (4,0) on the start's side.
                Vec2 targetDest = _end;

                // bestDist holds a squared distance, so it is compared with c_minNodeSize squared.
                if (bestDist <= c_minNodeSize * c_minNodeSize)
                {
                    // Example: an intercept 0.4 away gives 0.16, under 0.25, so the mover stays
                    // where it is.
                    return _start;
                }
                else if (bestDist != float.MaxValue)
                {
                    // maxRangeFromSource will always be positive or 0 b/c of first check
                    targetDest = newDest.Project(newDest.YAngleTo(_start), c_minNodeSize);
                }


                // Moves a circle of radius c_minNodeSize from _start toward targetDest, each pass
                // advancing fraction by half the radius over the range; a range of 2 gives steps
                // of 0.125, so up to eight positions. The last position before a bump is kept, and
                // when targetDest equals _start the loop never runs.
                if (_mobileEntries != null)
                {
                    float maxRangeFromSource = targetDest.Distance(_start);
                    float collisionSize = c_minNodeSize;
                    MobileCollisionEntry mobileEntry = new MobileCollisionEntry() { Center = _start, Radius = collisionSize };

                    float fraction = 0.0f;
                    Vec2 lastPos = _start;
                    bool bump = false;
                    // This would be better if we calculated the time between now and the next time this will be called per tick / per client, then we could per tick/client calculate how far they can travel!
                    while (mobileEntry.Center != targetDest && !bump)
                    {
                        fraction += (collisionSize / 2.0f) / maxRangeFromSource;
                        // Clamping the final step lands exactly on targetDest, which ends the
                        // loop.
                        if (fraction >= 1.0f)
                        {
                            mobileEntry.Center = targetDest;
                        }
                        else
                        {
                            mobileEntry.Center = _start.LerpTo(targetDest, fraction);
                        }

                        for (int index = 0; index < _mobileEntries.Length &&
                                            !bump; ++index)
                        {
                            if (_mobileEntries[index] != null)
                            {
                                // The target object itself never stops the move.
                                if (_mobileEntries[index].ObjectId != _targetObjectId &&
                                    _mobileEntries[index].Intersects(mobileEntry))
                                {
                                    bump = true;
                                }
                            }
                        }

                        if (!bump)
                        {
                            lastPos = mobileEntry.Center;
                        }
                    }

                    // Use the position where it stopped
                    targetDest = lastPos;
                }

                // Only a shortened target is tested for passability; an unchanged _end is returned
                // without this test.
                if( targetDest != _end && !IsPassable(targetDest) )
                {
                    return _start;
                }
                else
                {
                    return targetDest;
                }
            }
        }
        /// <summary>
        /// Fails on the first blocked cell along the segment whose Height exceeds _height, unless
        /// that cell's only entries belong to _targetObjectId, then on any mobile other than the
        /// target that crosses the segment. Cells at or below _height do not block, so something
        /// taller passes over low obstacles.
        /// </summary>
        public bool HasLineOfSight(Vec2 _source, Vec2 _dest, float _height, ulong _targetObjectId = 0, MobileCollisionEntry[] _mobileEntries=null)
        {
            // Checks to see if a projectile or any other object of a given _height and a straight line from A to B can pass w/o issue
            foreach (var node in GetIntersectingCollisionNodes(_source, _dest))
            {
                if (node != null && 
                    node.Blocked )
                {
                    if( node.Height > _height )
                    {
                        if( !node.IsOnlyCollisionEntry(_targetObjectId))
                        {  
                            return false;
                        }
                    }
                }
            }

            if (_mobileEntries != null)
            {
                for (int index = 0; index < _mobileEntries.Length; ++index)
                {
                    if (_mobileEntries[index] != null)
                    {
                        if (_mobileEntries[index].ObjectId != _targetObjectId &&
                            _mobileEntries[index].IntersectsLine(_source, _dest))
                        {
                            return false;
                        }
                    }
                }
            }

            cachedNodes.Clear();

            return true;
        }

        public bool IsPassable(Vec3 _loc)
        {
            return IsPassable(new Vec2(_loc));
        }

        /// <summary>
        /// Only the leaf is judged: a point is passable when the leaf cell holding it isn't
        /// Blocked.
        /// </summary>
        public bool IsPassable(Vec2 _loc)
        {
            return !rootNode.FindLeafNode(_loc).Blocked;
        }

        /// <summary>
        /// Turns a point into an AStarNode, or null if any node on the walk down is Blocked or
        /// GetPathNodeBounds finds no cell of up to c_maxNodeSize there given the mobiles. Cells
        /// are pooled by top-left corner, so lookups landing in the same cell return the same node;
        /// that lets PathTo compare start and end and lets CheckLoc recognise the end cell. A new
        /// node starts with no A* parent.
        /// </summary>
        public AStarNode GetPathNodeAtLoc(Vec2 _loc, MobileCollisionEntry[] _mobileEntries)
        {
            bool blocked = false;
            CollisionNode leafNode = null;

            rootNode.WalkDown(new Vec2(_loc), delegate (CollisionNode item)
                            {
                                if( item.Blocked )
                                {
                                    blocked = true;
                                    return false;
                                }

                                // leafNode ends as the deepest unblocked node visited.
                                leafNode = item;
                                return true;
                            }
            );

            if( blocked )
            {
                return null;
            }

            AARect2 pathNodeBounds;
            if( !leafNode.GetPathNodeBounds(_loc, _mobileEntries, CollisionPathMap.c_maxNodeSize, out pathNodeBounds) )
            {
                return null;
            }

            AStarNode node = nodePool.Get(pathNodeBounds.TopLeft);
            if( node == null )
            {
                node = nodePool.Request(pathNodeBounds, leafNode, null);
            }

            return node;
        }

        /// <summary>
        /// Scans the cache linearly for a node containing _loc, then falls back to a descent from
        /// the root; with an empty cache it is just FindLeafNode.
        /// </summary>
        public CollisionNode GetNodeAt(Vec2 _loc)
        {
            CollisionNode node = null;
            foreach (var entry in cachedNodes)
            {
                if (entry != null && entry.WorldBounds.Contains(_loc))
                {
                    node = entry;
                    break;
                }
            }

            // Simple linear cache for speedier results...
            if (node != null)
            {
                cachedNodes.Add(node);
                return node;
            }

            return rootNode.FindLeafNode(_loc);
        }

        public CollisionNode GetRootNode()
        {
            return rootNode;
        }

        // Prebuilt map (like World Map), where node values are pre-loaded
        public void SetRootNode(CollisionNode value)
        {
            // Replaces the whole tree; the reverse lookups keep whatever nodes they already list.
            rootNode = value;
        }

        /// <summary>
        /// Probes rings around _destPos at c_minNodeSize steps, 0.5, 1.0 and 1.5 with the default
        /// of 3, and returns the first point GetPathNodeAtLoc accepts. Each ring tries eight
        /// directions relative to the angle from the destination toward the source: that angle
        /// first, then 45, 90 and 135 degrees on the minus side before the plus side, then 180. A
        /// limit below 1 probes nothing; on failure the out position is zero.
        /// </summary>
        private AStarNode GetNearestPassableNode(Vec2 _sourcePos, Vec2 _destPos, MobileCollisionEntry[] _mobileEntries, out Vec2 _destPos2, int _distanceInHalfUnits = 3)
        {
            // Check spots next to dest where we can end up
            for ( float dist = c_minNodeSize; dist <= c_minNodeSize*_distanceInHalfUnits; dist += c_minNodeSize )
            {
                float parentDir = _destPos.YAngleTo(_sourcePos);
                for (float offset = 0.0f; offset <= 180.0f; offset += 45.0f)
                {
                    bool bothSides = offset != 180.0f && offset != 0.0f;
                    for(int i = -1; i <= 1; i+=2)
                    {
                        if (bothSides || (!bothSides && i == -1) )
                        {
                            Vec2 pos = _destPos.Project(i * offset + parentDir, dist);
                            AStarNode node = GetPathNodeAtLoc(pos, _mobileEntries);
                            if (node != null)
                            {
                                _destPos2 = pos;
                                return node;
                            }
                        }
                    }
                }
            }

            _destPos2 = Vec2.Zero;
            return null;
        }

        /// <summary>
        /// Handles one border sample of the expanded cell and adds any cell it opens, adopts or
        /// improves to _result. Samples in blocked nodes or without a path cell are skipped and
        /// leave _curNeighborPathNode as it was.
        /// </summary>
        private void CheckLoc(Vec2 _nextLoc, AStarNode _curPathNode, MobileCollisionEntry[] _mobileEntries, ref AStarNode _curNeighborPathNode, List<AStarNode> _result)
        {
            CollisionNode node = GetNodeAt(_nextLoc);
            if (node.Blocked)
            {
                return;
            }

            AARect2 pathNodeBounds;
            if( !node.GetPathNodeBounds(_nextLoc, _mobileEntries, c_maxNodeSize, out pathNodeBounds) )
            {
                return;
            }

            AStarNode neighbor = nodePool.Get(pathNodeBounds.TopLeft);
            if (neighbor == null)
            {
                float h = 0, g = 0;

                // A cell containing the destination keeps g and h at zero, so it sorts first in
                // SearchB. Otherwise g is the parent's g plus the distance between top-left
                // corners and h the straight distance from this cell's centre to destPos2.
                if( !pathNodeBounds.Contains( destPos2 ) )
                {
                    g = _curPathNode.AStarCostG + _curPathNode.WorldBounds.TopLeft.Distance(pathNodeBounds.TopLeft);
                    h = pathNodeBounds.Center.Distance(destPos2);
                }

                // Cells with h above maxHValue are not created; neighbor stays null, which also
                // resets _curNeighborPathNode.
                if( h <= maxHValue )
                {
                    neighbor = nodePool.Request(pathNodeBounds, node, _curPathNode, g, h);
                    openNodes.Add(neighbor);
                    _result.Add(neighbor);
                }
            }
            else if (neighbor.AStarParent == null)
            {
                // A pooled cell with no parent, such as the end cell made by GetPathNodeAtLoc, is
                // adopted by the current cell; that places the end in the result SearchB inspects.
                neighbor.ReAssign(_curPathNode);
                _result.Add(neighbor);
            }
            else
            {
                // Consecutive samples often fall in one cell, so the previous sample's cell is
                // skipped, as are closed cells; others are re-parented when reaching them through
                // the current cell is cheaper.
                if (!ReferenceEquals(neighbor, _curNeighborPathNode) &&
                    neighbor.StateVal != AStarNode.State.Closed)
                {
                    float g = _curPathNode.AStarCostG + _curPathNode.WorldBounds.TopLeft.Distance(pathNodeBounds.TopLeft);

                    if (g < neighbor.AStarCostG)
                    {
                        neighbor.ReAssign(_curPathNode, g);
                        _result.Add(neighbor);
                    }
                }
            }

            _curNeighborPathNode = neighbor;
        }

        /// <summary>
        /// Walks a ring of sample points half a step outside the cell's border and calls CheckLoc
        /// at each. Example: a cell spanning 0 to 1 on both axes starts at (-0.25,-0.25) and
        /// samples X -0.25, 0.25, 0.75 along Z -0.25, Z -0.25, 0.25, 0.75 at X 1.25, X 1.25, 0.75,
        /// 0.25 at Z 1.25, and Z 1.25, 0.75, 0.25 at X -0.25: twelve points including all four
        /// diagonal corners.
        /// </summary>
        private List<AStarNode> GetNeighbors(AStarNode _curPathNode, MobileCollisionEntry[] _mobileEntries)
        {
            var result = new List<AStarNode>();

            // Carried across all four sides, so a cell met at the end of one side and the start of
            // the next is handled once.
            AStarNode curNeighborPathNode = null;
            Vec2 curLoc = new Vec2(_curPathNode.WorldBounds.Left - (c_minNodeSize / 2), _curPathNode.WorldBounds.Top - (c_minNodeSize / 2));

            Vec2[] directions =
                {
                    new Vec2( c_minNodeSize, 0.0f ),    // Right
                    new Vec2( 0.0f, c_minNodeSize ),    // Bottom
                    new Vec2( -c_minNodeSize, 0.0f ),   // Left
                    new Vec2( 0.0f, -c_minNodeSize )    // Top
                };

            // Right
            while (curLoc.X < _curPathNode.WorldBounds.Right)
            {
                CheckLoc(curLoc, _curPathNode, _mobileEntries, ref curNeighborPathNode, result);
                curLoc += directions[0];
            }

            // Bottom
            while (curLoc.Z < _curPathNode.WorldBounds.Bottom)
            {
                CheckLoc(curLoc, _curPathNode, _mobileEntries, ref curNeighborPathNode, result);
                curLoc += directions[1];
            }

            // Left
            while (curLoc.X > _curPathNode.WorldBounds.Left)
            {
                CheckLoc(curLoc, _curPathNode, _mobileEntries, ref curNeighborPathNode, result);
                curLoc += directions[2];
            }

            // Top
            while (curLoc.Z > _curPathNode.WorldBounds.Top)
            {
                CheckLoc(curLoc, _curPathNode, _mobileEntries, ref curNeighborPathNode, result);
                curLoc += directions[3];
            }

            return result;
        }

        /// <summary>
        /// Finds the leaf at the sample, cache first, and adds it unless it is the previous
        /// sample's node; repeats that aren't consecutive can still appear, and
        /// GetIntersectingCollisionNodes absorbs them with its sets.
        /// </summary>
        private void CheckLoc(Vec2 _nextLoc, CollisionNode _curNode, ref CollisionNode _curNeighborNode, List<CollisionNode> _result)
        {
            CollisionNode node = null;

            foreach (var entry in cachedNodes)
            {
                if (entry != null && entry.WorldBounds.Contains(_nextLoc))
                {
                    node = entry;
                    break;
                }
            }

            // Simple linear cache for speedier results...
            if( node == null )
            {
                 node = rootNode.FindLeafNode(_nextLoc);
            }

            if (!ReferenceEquals(node, _curNeighborNode))
            {
                _curNeighborNode = node;
                _result.Add(_curNeighborNode);
            }
        }

        /// <summary>
        /// Same border walk as the AStarNode overload but over tree leaves, with no blocking or
        /// mobile tests, so blocked leaves are returned too; the segment queries need them to find
        /// obstacles.
        /// </summary>
        private List<CollisionNode> GetNeighbors(CollisionNode _curNode)
        {
            var result = new List<CollisionNode>();

            CollisionNode curNeighborNode = null;
            Vec2 curLoc = new Vec2(_curNode.WorldBounds.Left - (c_minNodeSize/2), _curNode.WorldBounds.Top - (c_minNodeSize/2));

            Vec2[] directions =
                {
                    new Vec2( c_minNodeSize, 0.0f ),    // Right
                    new Vec2( 0.0f, c_minNodeSize ),    // Bottom
                    new Vec2( -c_minNodeSize, 0.0f ),   // Left
                    new Vec2( 0.0f, -c_minNodeSize )    // Top
                };

            // Right
            while (curLoc.X < _curNode.WorldBounds.Right)
            {
                CheckLoc(curLoc, _curNode, ref curNeighborNode, result );
                curLoc += directions[0];
            }

            // Bottom
            while (curLoc.Z < _curNode.WorldBounds.Bottom)
            {
                CheckLoc(curLoc, _curNode, ref curNeighborNode, result);
                curLoc += directions[1];
            }

            // Left
            while (curLoc.X > _curNode.WorldBounds.Left)
            {
                CheckLoc(curLoc, _curNode, ref curNeighborNode, result);
                curLoc += directions[2];
            }

            // Top
            while (curLoc.Z > _curNode.WorldBounds.Top)
            {
                CheckLoc(curLoc, _curNode, ref curNeighborNode, result);
                curLoc += directions[3];
            }

            return result;
        }

        /// <summary>
        /// Flood fill from the start node: each popped node joins the result, and its border
        /// neighbours are queued if their bounds cross the segment or hold both ends. The start
        /// node is always in the result, and the two sets keep any node from being visited twice.
        /// </summary>
        private HashSet<CollisionNode> GetIntersectingCollisionNodes(Vec2 _startPos, Vec2 _endPos, CollisionNode startNode = null)
        {
            if (startNode == null)
            {
                startNode = GetNodeAt(_startPos);
            }

            var resultNodes = new HashSet<CollisionNode>();
            var curNodes = new HashSet<CollisionNode> { startNode };

            while (curNodes.Count > 0)
            {
                // Takes an arbitrary element; order doesn't affect the final set, since every
                // reachable crossing node ends up in it.
                var enumerator = curNodes.GetEnumerator();
                enumerator.MoveNext();
                
                var curNode = enumerator.Current;
                curNodes.Remove(curNode);
                resultNodes.Add(curNode);

                var neighbors = GetNeighbors(curNode);

                for (int index = 0; index < neighbors.Count; ++index)
                {
                    var neighbor = neighbors[index];
                    if (!resultNodes.Contains(neighbor) && 
                        !curNodes.Contains(neighbor) )
                    {
                        if (neighbor.WorldBounds.IntersectsLine(_startPos, _endPos) ||
                            ( neighbor.WorldBounds.Contains( _startPos ) && neighbor.WorldBounds.Contains( _endPos) ) )
                        {
                            curNodes.Add(neighbor);
                        }
                    }
                }
            }

            return resultNodes;
        }

        /// <summary>
        /// Best-first loop: each pass sorts the open set by g+h, closes the cheapest cell and
        /// expands it; success is declared as soon as endPathNode appears among the cells that
        /// expansion produced, before the end is expanded itself. The argument is overwritten on
        /// the first pass, so the start must already be in openNodes. Returns false once the open
        /// set is empty, leaving parents on every cell reached for PathTo's partial-path fallback.
        /// </summary>
        private bool SearchB(AStarNode _currentNode, MobileCollisionEntry[] _mobileEntries)
        {
            while (openNodes.Count > 0)
            {
                _currentNode = openNodes.OrderBy(item => item.AStarCostG + item.AStarCostH).First();
                openNodes.Remove(_currentNode);
                _currentNode.Close();

                if (GetNeighbors(_currentNode, _mobileEntries).Any(item => ReferenceEquals(item, endPathNode)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first alternative: closes the cell, counts it in closedCount, then recurses into
        /// the cells GetNeighbors returns, cheapest g+h first, and returns true as soon as the end
        /// cell appears. Recursion depth grows with the number of cells on the branch being
        /// followed.
        /// </summary>
        private bool Search(AStarNode _currentNode, MobileCollisionEntry[] _mobileEntries)
        {
            _currentNode.Close();
            
            closedCount++;

            foreach (var node in GetNeighbors(_currentNode, _mobileEntries).OrderBy(item => item.AStarCostG + item.AStarCostH))
            {
                if (ReferenceEquals(node, endPathNode))
                {
                    return true;
                }

                if (Search(node, _mobileEntries))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

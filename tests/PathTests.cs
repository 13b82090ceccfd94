/*
 * Checks path finding and line of sight on CollisionPathMap. The maps come from
 * CollisionTests.MapWith, with static rectangles written as strings, and from the generated map in
 * MapGenTests. PathTo takes Vec3 ends, but passability and paths are checked in the X/Z plane as
 * Vec2. Dynamic and mobile entries carry an object id, and passing that id lets a segment or sight
 * check ignore that object.
 */
using System;
using System.Linq;
using CoreUtil;
using CoreUtil.ShardEngineMath;
using Xunit;

namespace CoreUtil.Tests
{
    public class PathTests
    {
        /// <summary>
        /// Fixes Y at 0 because the tests work only in X/Z, and passes the optional flags straight
        /// through.
        /// </summary>
        private static Vec2[] Path(CollisionPathMap map, float x1, float z1, float x2, float z2, MobileCollisionEntry[] mobiles = null,
                                   bool findNearest = false, bool asCloseAsPossible = false)
        {
            return map.PathTo(new Vec3(x1, 0, z1), new Vec3(x2, 0, z2), mobiles, findNearest, asCloseAsPossible);
        }

        /// <summary>
        /// A path passes this check when it exists, its last point equals dest exactly and each
        /// waypoint is passable. Points between waypoints are not checked.
        /// </summary>
        private static void AssertWalkable(CollisionPathMap map, Vec2[] path, Vec2 dest)
        {
            Assert.NotNull(path);
            Assert.Equal(dest, path.Last());
            Assert.All(path, p => Assert.True(map.IsPassable(p)));
        }

        [Fact]
        public void FindsAPathAcrossAGeneratedMap()
        {
            var map = MapGenTests.GeneratedCollisionMap();
            var from = new Vec2(-24, 63);
            var to = new Vec2(-45, 66);
            Assert.True(map.IsPassable(from) && map.IsPassable(to));
            // Both ends are open but cannot see each other, so the path must bend, and a length
            // over 3 shows it does more than join the ends.
            Assert.False(map.HasLineOfSight(from, to, 1));

            var path = Path(map, from.X, from.Z, to.X, to.Z);
            AssertWalkable(map, path, to);
            Assert.True(path.Length > 3);
        }

        [Fact]
        public void PathsGoAroundStaticAndDynamicWalls()
        {
            var open = CollisionTests.MapWith(null);
            var straight = Path(open, -5, 1, 5, 1);
            AssertWalkable(open, straight, new Vec2(5, 1));
            // On an open map, a walk along Z=1 stays within the band Z 0..2.
            Assert.All(straight, p => Assert.InRange(p.Z, 0, 2));

            // Static rectangles are meant to be small or aligned: one that straddles both centre
            // lines of a node blocks that whole node.
            var walled = CollisionTests.MapWith(null, "2 -10 4 10");
            // The wall covers Z -10..10 at X 2..4, so a route from X -3 to X 9 has to pass an end
            // of it, reaching |Z| >= 10.
            var around = Path(walled, -3, 1, 9, 1);
            AssertWalkable(walled, around, new Vec2(9, 1));
            Assert.Contains(around, p => Math.Abs(p.Z) >= 10);

            var dynamic = CollisionTests.MapWith(null);
            // Four dynamic entries under object id 4 wall off the straight line, and the detour
            // reaches |Z| >= 8.
            dynamic.AddDynamicCollisionEntry(4, CollisionTests.Box(-2, -8, 4));
            dynamic.AddDynamicCollisionEntry(4, CollisionTests.Box(-2, -4, 4));
            dynamic.AddDynamicCollisionEntry(4, CollisionTests.Box(-2, 0, 4));
            dynamic.AddDynamicCollisionEntry(4, CollisionTests.Box(-2, 4, 4));
            var aroundDynamic = Path(dynamic, -5, 1, 5, 1);
            AssertWalkable(dynamic, aroundDynamic, new Vec2(5, 1));
            Assert.Contains(aroundDynamic, p => Math.Abs(p.Z) >= 8);
        }

        [Fact]
        public void PathsKeepClearOfMobileEntries()
        {
            var map = CollisionTests.MapWith(null);
            var mobile = new MobileCollisionEntry { ObjectId = 2, Center = new Vec2(0, 1), Radius = 2 };
            var path = Path(map, -5, 1, 5, 1, new[] { mobile });
            AssertWalkable(map, path, new Vec2(5, 1));
            // Each waypoint must lie strictly outside the mobile's radius, so the straight line
            // through its centre at (0,1) cannot be used.
            Assert.All(path, p => Assert.True(p.Distance(mobile.Center) > mobile.Radius));
        }

        [Fact]
        public void RefusesPathsThatCannotStartOrEnd()
        {
            var map = CollisionTests.MapWith(null, "10 0 12 2");
            Assert.Null(Path(map, 40, 0, 30, 0));
            // Ends farther apart than c_maxPathDistance, here by 40 units, give no path.
            Assert.Null(Path(map, -20, 0, 20 + CollisionPathMap.c_maxPathDistance, 0));
            // A start or end inside the blocked rectangle X 10..12, Z 0..2 gives null unless
            // findNearest is set.
            Assert.Null(Path(map, 11, 1, 5, 1));
            Assert.Null(Path(map, 5, 1, 11, 1));

            // A free spot on the rings around a blocked end stands in for it.
            var nearest = Path(map, 5, 1, 11, 1, findNearest: true);
            AssertWalkable(map, nearest, nearest.Last());
            // The substitute end lies 0.5 to 1.5 units from the blocked point (11,1).
            Assert.InRange(nearest.Last().Distance(new Vec2(11, 1)), 0.5f, 1.5f);
        }

        [Fact]
        public void AnUnreachableEndGivesTheClosestPathOnlyWhenAsked()
        {
            // Four rectangles ring an open cell at (20,0), so it is passable but unreachable, and
            // a plain request gives null.
            var map = CollisionTests.MapWith(null, "16 -4 24 -2", "16 2 24 4", "16 -2 18 2", "22 -2 24 2");
            Assert.True(map.IsPassable(new Vec2(20, 0)));
            Assert.Null(Path(map, 5, 0, 20, 0));

            // asCloseAsPossible returns a path toward the nearest reachable spot, and only the
            // passability of its points is checked.
            var closest = Path(map, 5, 0, 20, 0, asCloseAsPossible: true);
            Assert.NotNull(closest);
            Assert.All(closest, p => Assert.True(map.IsPassable(p)));

            // Walled in on every side, the start square has no step to offer.
            var boxed = CollisionTests.MapWith(null, "-2 -2 4 0", "-2 2 4 4", "-2 0 0 2", "2 0 4 2");
            Assert.Null(Path(boxed, 1, 1, 10, 1, asCloseAsPossible: true));
        }

        [Fact]
        public void EvaluatePathSegmentStopsHalfAUnitShortOfBlockers()
        {
            var map = CollisionTests.MapWith(null, "2 0 4 2");
            // The blocker starts at X=2, so a walk from 1.4 stops at 1.5. A start of 1.6 is
            // already inside that margin and comes back unchanged, and a walk away from the
            // blocker reaches its end.
            var stop = map.EvaluatePathSegment(new Vec2(1.4f, 1), new Vec2(5, 1));
            Assert.Equal(1.5f, stop.X, 3);
            Assert.Equal(1f, stop.Z, 3);
            Assert.Equal(new Vec2(1.6f, 1), map.EvaluatePathSegment(new Vec2(1.6f, 1), new Vec2(5, 1)));
            Assert.Equal(new Vec2(-5, 1), map.EvaluatePathSegment(new Vec2(0, 1), new Vec2(-5, 1)));

            var mobiles = new[] { new MobileCollisionEntry { ObjectId = 8, Center = new Vec2(-4, 1), Radius = 0.5f } };
            // The mobile's edge is at X -3.5, so the stop falls near -3. Passing its id 8 ignores
            // it and the full segment is walked.
            var bumped = map.EvaluatePathSegment(new Vec2(0, 1), new Vec2(-5, 1), 0, mobiles);
            Assert.InRange(bumped.X, -3.01f, -2.5f);
            Assert.Equal(new Vec2(-5, 1), map.EvaluatePathSegment(new Vec2(0, 1), new Vec2(-5, 1), 8, mobiles));
        }

        [Fact]
        public void LineOfSightPassesOverLowBlockersAndItsTarget()
        {
            var map = CollisionTests.MapWith(null, "2 -10 4 10");
            // The same line is blocked with a third argument of 1 but clear with 2, as the test
            // name says low blockers are passed over. A line that never crosses the wall sees at
            // 1.
            Assert.False(map.HasLineOfSight(new Vec2(-5, 1), new Vec2(5, 1), 1));
            Assert.True(map.HasLineOfSight(new Vec2(-5, 1), new Vec2(5, 1), 2));
            Assert.True(map.HasLineOfSight(new Vec2(-5, 1), new Vec2(-5, 20), 1));

            // The dynamic box blocks sight unless its id 6 is passed as the fourth argument.
            map.AddDynamicCollisionEntry(6, CollisionTests.Box(-6, 14, 2, 3));
            Assert.False(map.HasLineOfSight(new Vec2(-5, 11), new Vec2(-5, 20), 2));
            Assert.True(map.HasLineOfSight(new Vec2(-5, 11), new Vec2(-5, 20), 2, 6));

            var target = new MobileCollisionEntry { ObjectId = 12, Center = new Vec2(10, 1), Radius = 1 };
            // The target's own circle blocks the line unless its id 12 is passed, so a check can
            // aim at the target itself.
            Assert.False(map.HasLineOfSight(new Vec2(5, 1), new Vec2(15, 1), 1, 0, new[] { target }));
            Assert.True(map.HasLineOfSight(new Vec2(5, 1), new Vec2(15, 1), 1, 12, new[] { target }));
        }
    }
}

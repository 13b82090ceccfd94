/*
 * Tests for CollisionPathMap and MobileCollisionEntry: where static, dynamic and permanent
 * collision blocks the map, what the lookups return, and what removal clears. MapWith turns "x1 y1
 * x2 y2" strings into a StaticCollisionData XML stream and loads it into a fresh 64 by 64 map. Box
 * makes an axis-aligned square entry. Each test builds a map, adds entries, and then checks
 * IsPassable and the entry lookups at chosen points. The last test checks circle geometry by
 * itself, with no map.
 */
using System.IO;
using System.Linq;
using System.Text;
using CoreUtil;
using CoreUtil.ShardEngineMath;
using Xunit;

namespace CoreUtil.Tests
{
    public class CollisionTests
    {
        /// <summary>
        /// A map from -32 to 32 on both axes with static rectangles given as "x1 y1 x2 y2".
        /// </summary>
        internal static CollisionPathMap MapWith(AARect2? outerBounds, params string[] rects)
        {
            var xml = new StringBuilder("<StaticCollisionData>");
            foreach (var r in rects)
            {
                // Splits on single spaces and uses the first four fields, so a string with fewer
                // than four fields throws here. Fields go into the XML unchanged, so a non-numeric
                // field such as "x" reaches the loader as it is.
                var p = r.Split(' ');
                xml.Append($"<Node x1=\"{p[0]}\" y1=\"{p[1]}\" x2=\"{p[2]}\" y2=\"{p[3]}\" />");
            }
            xml.Append("</StaticCollisionData>");

            var map = new CollisionPathMap(new Vec2(64, 64));
            // With no rectangles the XML is built but never loaded, so the map has no static data
            // and outerBounds is ignored.
            if (rects.Length > 0)
                map.LoadStaticCollisionData(new MemoryStream(Encoding.UTF8.GetBytes(xml.ToString())), outerBounds);
            return map;
        }

        /// <summary>
        /// Corners run (left, top), (left+size, top), (left+size, top+size), (left, top+size). For
        /// example, Box(4, 4, 2, 3) gives a 2-unit square from (4, 4) to (6, 6) with Height 3.
        /// </summary>
        internal static CollisionEntry Box(float left, float top, float size, float height = 1)
        {
            return new CollisionEntry
            {
                CollisionBounds = new Rect2(new Vec2(left, top), new Vec2(left + size, top), new Vec2(left + size, top + size), new Vec2(left, top + size)),
                Height = height
            };
        }

        [Fact]
        public void StaticXmlBlocksItsRectanglesAndSkipsBadOnes()
        {
            // The outer bounds cover x from -32 to 32 and y from -32 to 8. The rectangle "20 20 22
            // 22" lies outside them and "8 8 x 10" has a bad field, so the test expects both to
            // leave their places open.
            var map = MapWith(new AARect2(-32, -32, 64, 40), "4 4 6 6", "8 8 x 10", "-10.5 -10 -9.5 -9", "20 20 22 22");

            Assert.False(map.IsPassable(new Vec2(5, 5)));
            // A Vec3 query reads X and Z: (-10, -9.5) lies inside the rectangle spanning x
            // -10.5..-9.5 and z -10..-9.
            Assert.False(map.IsPassable(new Vec3(-10, 0, -9.5f)));
            Assert.True(map.IsPassable(new Vec2(9, 9)));
            Assert.True(map.IsPassable(new Vec2(21, 21)));
            Assert.True(map.IsPassable(new Vec2(7, 5)));
            // The stored bounds use width and height, so "4 4 6 6" comes back as AARect2(4, 4, 2,
            // 2).
            Assert.Equal(new AARect2(4, 4, 2, 2), map.GetStaticCollisionEntryForLoc(new Vec3(4.5f, 0, 5.5f)).Value.Bounds);
            Assert.Null(map.GetStaticCollisionEntryForLoc(new Vec3(7, 0, 7)));
            // The open point (7, 5) sits in a 2-unit node just right of the blocked one, at (6,
            // 4).
            Assert.Equal(new AARect2(6, 4, 2, 2), map.GetNodeAt(new Vec2(7, 5)).WorldBounds);
        }

        [Fact]
        public void RectangleEdgesOnQuadrantLinesBlockOnlyTheirQuadrant()
        {
            // The rectangle's left and top edges lie on the x = 0 and y = 0 lines. Only points on
            // its own side are expected to be blocked; (-0.5, 0.5) just across x = 0 stays open.
            var map = MapWith(null, "0 0 1 1");
            Assert.False(map.IsPassable(new Vec2(0.5f, 0.5f)));
            Assert.True(map.IsPassable(new Vec2(-5, -5)));
            Assert.True(map.IsPassable(new Vec2(-0.5f, 0.5f)));
            Assert.True(map.IsPassable(new Vec2(1.5f, 0.5f)));
        }

        [Fact]
        public void StaticRectangleAcrossExistingChildrenBlocksItsPlace()
        {
            // The second rectangle straddles x = 0 after the first one has already subdivided the
            // map. Both halves of it must block, and the point above it at z = 23 stays open.
            var map = MapWith(null, "10 10 12 12", "-1 20 1 22");
            Assert.False(map.IsPassable(new Vec2(-0.5f, 21)));
            Assert.False(map.IsPassable(new Vec2(0.5f, 21)));
            Assert.True(map.IsPassable(new Vec2(0.5f, 23)));
        }

        [Fact]
        public void StaticRectangleOverABlockedNodeKeepsItBlocked()
        {
            // A second, smaller static rectangle loads into the same region, and the first
            // rectangle must still block.
            var map = MapWith(null, "1 1 3 3", "0.25 0.25 0.75 0.75");
            Assert.False(map.IsPassable(new Vec2(2.5f, 2.5f)));

            map.AddDynamicCollisionEntry(2, Box(8, 8, 4));
            // The static rectangle lies inside object 2's dynamic box. After the box is removed at
            // 116, the rest of the box opens up, but the static part must stay blocked.
            map.LoadStaticCollisionData(new MemoryStream(Encoding.UTF8.GetBytes("<StaticCollisionData><Node x1=\"8.25\" y1=\"8.25\" x2=\"8.75\" y2=\"8.75\" /></StaticCollisionData>")));
            Assert.False(map.IsPassable(new Vec2(11, 11)));
            map.RemoveCollisionEntriesForObject(2, new Vec2(10, 10));
            Assert.True(map.IsPassable(new Vec2(11, 11)));
            Assert.False(map.IsPassable(new Vec2(8.5f, 8.5f)));
        }

        [Fact]
        public void AnObjectsEntriesStayOnTheirOwnLeavesWhenANodeSplits()
        {
            var map = MapWith(null);
            // Object 5 gets a 4-unit box of height 1 and a 1-unit box of height 3 at the same
            // corner. The small box forces finer nodes, and the test checks that the finer nodes
            // do not spread either entry beyond its own area.
            map.AddDynamicCollisionEntry(5, Box(0, 0, 4));
            map.AddDynamicCollisionEntry(5, Box(0, 0, 1, 3));
            map.AddPermanentCollisionEntry(6, Box(-8, -8, 4));
            map.AddPermanentCollisionEntry(6, Box(-8, -8, 1, 3));

            // At (0.5, 0.5) both boxes cover the point. At (3, 3) in the next test line, only the
            // large box does.
            Assert.Equal(new[] { 1f, 3f }, map.GetDynamicCollisionEntriesForLoc(new Vec3(0.5f, 0, 0.5f)).Select(e => e.Value.Height).OrderBy(h => h));
            Assert.Single(map.GetDynamicCollisionEntriesForLoc(new Vec3(3, 0, 3)));
            Assert.Equal(new[] { 1f, 3f }, map.GetPermanentCollisionEntriesForLoc(new Vec3(-7.5f, 0, -7.5f)).Select(e => e.Value.Height).OrderBy(h => h));
            Assert.Single(map.GetPermanentCollisionEntriesForLoc(new Vec3(-5, 0, -5)));
        }

        [Fact]
        public void DynamicAndPermanentEntriesBlockUntilRemoved()
        {
            var map = MapWith(null);
            map.AddDynamicCollisionEntry(7, Box(4, 4, 2, 3));
            map.AddPermanentCollisionEntry(9, Box(-8, -8, 2));
            map.AddPermanentCollisionEntry(10, Box(-8, 8, 2));

            Assert.False(map.IsPassable(new Vec2(5, 5)));
            Assert.Equal(7ul, map.GetDynamicCollisionEntriesForLoc(new Vec3(5, 0, 5)).Single().Key);
            Assert.Equal(3, map.GetDynamicCollisionEntriesForLoc(new Vec3(5, 0, 5)).Single().Value.Height);
            Assert.Equal(9u, map.GetPermanentCollisionEntriesForLoc(new Vec3(-7, 0, -7)).Single().Key);
            // Permanent lookups do not see the dynamic entry at the same place.
            Assert.Empty(map.GetPermanentCollisionEntriesForLoc(new Vec3(5, 0, 5)));
            Assert.False(map.IsPassable(new Vec2(-7, 9)));

            // Removal takes the object id and a point inside its entries.
            map.RemoveCollisionEntriesForObject(7, new Vec2(5, 5));
            map.RemoveCollisionEntriesForPermanentObject(9, new Vec2(-7, -7));
            Assert.True(map.IsPassable(new Vec2(5, 5)));
            Assert.True(map.IsPassable(new Vec2(-7, -7)));
            Assert.Empty(map.GetDynamicCollisionEntriesForLoc(new Vec3(5, 0, 5)));

            // The rectangle spans x -16..0 and z 0..16, so it contains object 10's box at (-8..-6,
            // 8..10) and opens (-7, 9).
            map.RemoveAllPermanentEntries(new AARect2(-16, 0, 16, 16));
            Assert.True(map.IsPassable(new Vec2(-7, 9)));
        }

        [Fact]
        public void RotatedEntryBlocksOnlyTheCellsItOverlaps()
        {
            var map = MapWith(null);
            // A square turned 45°, centred at (2, 2) with corners 2 units out. Its bounding box
            // runs from 0 to 4 on both axes.
            var diamond = new CollisionEntry { CollisionBounds = new Rect2(new Vec2(2, 0), new Vec2(4, 2), new Vec2(2, 4), new Vec2(0, 2)) };
            map.AddDynamicCollisionEntry(3, diamond);

            Assert.False(map.IsPassable(new Vec2(2, 2)));
            // Here |x−2| + |y−2| = 1.6 ≤ 2, so the point is inside the diamond. At (0.2, 0.2) and
            // (3.8, 3.8) the sum is 3.6, so those corners of the bounding box stay open.
            Assert.False(map.IsPassable(new Vec2(1.2f, 1.2f)));
            Assert.True(map.IsPassable(new Vec2(0.2f, 0.2f)));
            Assert.True(map.IsPassable(new Vec2(3.8f, 3.8f)));
        }

        [Fact]
        public void MobileEntryGeometry()
        {
            var mobile = new MobileCollisionEntry { ObjectId = 1, Center = new Vec2(0, 0), Radius = 5 };

            // The centres are 8 apart, which equals 5 + 3, so circles that only touch count as
            // intersecting; at 8.1 they do not.
            Assert.True(mobile.Intersects(new MobileCollisionEntry { Center = new Vec2(8, 0), Radius = 3 }));
            Assert.False(mobile.Intersects(new MobileCollisionEntry { Center = new Vec2(8.1f, 0), Radius = 3 }));
            Assert.True(mobile.IntersectsLine(new Vec2(-10, 4), new Vec2(10, 4)));
            Assert.False(mobile.IntersectsLine(new Vec2(-10, 6), new Vec2(10, 6)));
            // The segment lies on a line through the centre but starts at x = 6, beyond the radius
            // of 5, so it is tested as a segment, not as an infinite line.
            Assert.False(mobile.IntersectsLine(new Vec2(6, 0), new Vec2(10, 0)));
            Assert.True(mobile.IntersectsAARect(new AARect2(4, -1, 2, 2)));
            // The rectangle's nearest corner (3, 3) is √18 ≈ 4.24 from the centre, which is
            // inside. For the rectangle at (4, 4) it is √32 ≈ 5.66, which is outside.
            Assert.True(mobile.IntersectsAARect(new AARect2(3, 3, 2, 2)));
            Assert.False(mobile.IntersectsAARect(new AARect2(4, 4, 2, 2)));
            // (3, 4) is exactly 5 from the centre, so a point on the circle counts as inside. The
            // Vec3 (3.1, 0, 4) uses X and Z, giving ≈ 5.06, which is outside.
            Assert.True(mobile.IsPointInCircle(new Vec2(3, 4)));
            Assert.False(mobile.IsPointInCircle(new Vec3(3.1f, 0, 4)));
        }
    }
}

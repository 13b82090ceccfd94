/*
 * Tests for Mat4 construction, products, inverse and ToString; for
 * CollisionPathMap.GetWorldCollisionBounds; and for QuadTree insertion, area and point queries,
 * and node count. Rotations are checked by where they send unit axes, and AssertNear compares each
 * component within 0.0001.
 */
using System;
using System.Collections.Generic;
using CoreUtil;
using CoreUtil.ShardEngineMath;
using Xunit;

namespace CoreUtil.Tests
{
    public class Mat4Tests
    {
        private static void AssertNear(Vec3 expected, Vec3 actual)
        {
            Assert.Equal(expected.X, actual.X, 0.0001);
            Assert.Equal(expected.Y, actual.Y, 0.0001);
            Assert.Equal(expected.Z, actual.Z, 0.0001);
        }

        [Fact]
        public void TransformsPointsByTranslationsRotationsAndProducts()
        {
            var x = new Vec3(1, 0, 0);
            // A default Mat4 is the identity. ToString writes it row by row, each value and row
            // followed by a comma.
            Assert.Equal("(1,0,0,0,), (0,1,0,0,), (0,0,1,0,), (0,0,0,1,), ", new Mat4().ToString());
            AssertNear(new Vec3(1, 2, 3), Mat4.NewTranslate(1, 2, 3) * new Vec3(0, 0, 0));
            // Rotating +Y by π/2 about X gives −Z. A 90° turn about Y sends +X to +Z, and about Z
            // sends +X to −Y.
            AssertNear(new Vec3(0, 0, -1), Mat4.NewRotateAroundX(Math.PI / 2) * new Vec3(0, 1, 0));
            AssertNear(new Vec3(0, 0, 1), Mat4.NewRotateFromDegreesAroundY(90) * x);
            AssertNear(new Vec3(0, -1, 0), Mat4.NewRotateFromDegreesAroundZ(90) * x);
            AssertNear(new Vec3(0, 0, -1), Mat4.NewRotateFromDegreesAroundX(90) * new Vec3(0, 1, 0));

            // The left factor acts first.
            AssertNear(new Vec3(1, 0, 1), (Mat4.NewRotateFromDegreesAroundY(90) * Mat4.NewTranslate(1, 0, 0)) * x);
            AssertNear(new Vec3(0, 0, 2), (Mat4.NewTranslate(1, 0, 0) * Mat4.NewRotateFromDegreesAroundY(90)) * x);
            // Z, then X, then Y.
            AssertNear(new Vec3(0, 0, 1), Mat4.NewRotateByDegrees(90, 0, 90) * x);
            AssertNear(Mat4.NewRotateByDegrees(30, 40, 50) * x, Mat4.NewRotate(30f.ToRadians(), 40f.ToRadians(), 50f.ToRadians()) * x);

            // Starts from an all-zero matrix, so the result comes only from SetBy copying the
            // translation: +X moves to (5, 5, 6).
            var copy = new Mat4(new float[4, 4]);
            copy.SetBy(Mat4.NewTranslate(4, 5, 6));
            AssertNear(new Vec3(5, 5, 6), copy * x);
        }

        [Fact]
        public void InverseUndoesTheMatrix()
        {
            var m = Mat4.NewRotateByDegrees(20, 70, -35) * Mat4.NewTranslate(3, -2, 9);
            // The product with the inverse must leave v unchanged, and applying the inverse after
            // m must return v.
            var product = m * m.GetInverse();
            var v = new Vec3(1.5f, -4, 2);
            AssertNear(v, product * v);
            AssertNear(v, m.GetInverse() * (m * v));
        }

        [Fact]
        public void WorldCollisionBoundsScaleRotateThenTranslate()
        {
            var local = new Rect3(new[] { new Vec3(1, 0, 0), new Vec3(0, 0, 1) });
            // With scale (2, 1, 1), the point (1, 0, 0) ends 2 units along −Z from the position
            // (10, 0, 5). The point (0, 0, 1) ends 1 unit along +X.
            var world = CollisionPathMap.GetWorldCollisionBounds(new Vec3(10, 0, 5), new Vec3(0, 90, 0), new Vec3(2, 1, 1), local);
            AssertNear(new Vec3(10, 0, 3), world.Points[0]);
            AssertNear(new Vec3(11, 0, 5), world.Points[1]);
        }
    }

    public class QuadTreeTests
    {
        private class Item : IHasRect
        {
            public AARect2 WorldBounds { get; set; }
        }

        [Fact]
        public void InsertsAndQueriesByAreaAndPoint()
        {
            // Covers 0..64 on both axes; the second argument is the size limit described at 728.
            var tree = new QuadTree<Item>(new AARect2(0, 0, 64, 64), 4);
            var a = new Item { WorldBounds = new AARect2(1, 1, 2, 2) };
            var b = new Item { WorldBounds = new AARect2(40, 40, 4, 4) };
            var c = new Item { WorldBounds = new AARect2(30, 30, 4, 4) };
            tree.Insert(a);
            tree.Insert(b);
            tree.Insert(c);

            Assert.Equal(3, tree.Count);
            // Results follow the tree's layout rather than insertion order: c comes first, then a,
            // then b.
            Assert.Equal(new[] { c, a, b }, tree.Query(new AARect2(0, 0, 64, 64), 10));
            Assert.Same(c, tree.QueryOne(new AARect2(33, 33, 1, 1)));
            Assert.Null(tree.QueryOne(new AARect2(50, 0, 10, 10)));
            Assert.Equal(new[] { b }, tree.Query(new Vec3(41, 0, 41), 10));
            // Point queries read X and Z. (1, 2.5) lies in a, but a's far corner (3, 3) matches
            // nothing.
            Assert.Same(a, tree.QueryOne(new Vec3(1, 0, 2.5f)));
            Assert.Null(tree.QueryOne(new Vec3(3, 0, 3)));

            // Splits stop once the quarters would be narrower than 4.
            int nodes = 0;
            // ForEach visits each node once, so the counter gives the node total.
            tree.ForEach(n => nodes++);
            Assert.Equal(29, nodes);
        }

        [Fact]
        public void ALargerQueryReturnsOnlyItsOwnItems()
        {
            var tree = new QuadTree<Item>(new AARect2(0, 0, 64, 64), 4);
            var a = new Item { WorldBounds = new AARect2(1, 1, 2, 2) };
            var b = new Item { WorldBounds = new AARect2(40, 40, 4, 4) };
            tree.Insert(a);
            tree.Insert(b);

            // Each query returns only the items overlapping its own area, whatever its second
            // argument.
            Assert.Equal(new[] { a }, tree.Query(new AARect2(0, 0, 10, 10), 1));
            Assert.Equal(new[] { b }, tree.Query(new AARect2(35, 35, 10, 10), 100));
        }
    }
}

/*
 * Represents a 4x4 float transform stored as a two-dimensional array indexed by row, then column.
 * It provides factories for identity, axis rotations and translation, plus an inverse, composition
 * by multiplication, and application to a Vec3 point. Each factory starts from the identity built
 * by the default constructor and overwrites only the cells its transform needs. The multiplication
 * operator composes so that a*b equals b·a in conventional notation, and that fixes the order in
 * which NewRotate applies its rotations.
 */
using System;

namespace CoreUtil.ShardEngineMath
{
    /// <summary>
    /// An abstraction layer on the engine's internal math library to allow easy editing of the underlying matrix class.
    /// </summary>
    public class Mat4
    {
		/// <summary>
		/// The readonly modifier fixes the array reference, not its contents, so SetBy copies cells
		/// rather than replacing the array.
		/// </summary>
		private readonly float[,] _matrix = new float[4,4];

		public Mat4()
		{
			MakeIdentity();
		}
		/// <summary>
		/// Keeps the caller's array itself, so later writes to that array change this matrix and
		/// the reverse also holds. GetInverse relies on this to wrap its freshly built array. No
		/// check is made that the array is 4x4.
		/// </summary>
		public Mat4(float[,] _values)
		{
			_matrix = _values;
		}

        /// <summary>
        /// Sets self to identity matrix.
        /// </summary>
		public Mat4 MakeIdentity()
		{
			// Diagonal cells become 1 and the other twelve become 0. Returning this lets the call
			// be chained.
			_matrix[0,0] = _matrix[1,1] = _matrix[2,2] = _matrix[3,3] = 1;
			_matrix[0,1] = _matrix[0,2] = _matrix[0,3] = _matrix[1,0] = _matrix[1,2] = _matrix[1,3] = _matrix[2,0] = _matrix[2,1] = _matrix[2,3] = _matrix[3,0] = _matrix[3,1] = _matrix[3,2] = 0;
			return this;
		}

        /// <summary>
        /// Sets values of self to values of argument.
        /// </summary>
		public void SetBy(Mat4 matrix)
		{
			// Copies cell by cell, so the two matrices stay independent afterwards.
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					_matrix[i,j] = matrix._matrix[i,j];
				}
			}
		}

		/// <summary>
		/// Returns a matrix that is the inverse of the existing one.
		/// Uses algorithm from http://www.cl.cam.ac.uk/techreports/UCAM-CL-TR-472.pdf
		/// </summary>
		/// <returns>The inverse.</returns>
		public Mat4 GetInverse()
		{
			// s0 to s5 are the 2x2 minors of rows 0 and 1, and c0 to c5 are those of rows 2 and 3.
			// Their alternating sum of products is the determinant, and v is its reciprocal. For
			// the identity, s0 = c0 = 1 and the rest are 0, so v = 1. A singular matrix gives a
			// determinant of 0, so v becomes infinity and the entries become infinity or NaN, with
			// no exception thrown.
			float
				s0 = _matrix[0,0] * _matrix[1,1] - _matrix[1,0] * _matrix[0,1],
				s1 = _matrix[0,0] * _matrix[1,2] - _matrix[1,0] * _matrix[0,2],
				s2 = _matrix[0,0] * _matrix[1,3] - _matrix[1,0] * _matrix[0,3],
				s3 = _matrix[0,1] * _matrix[1,2] - _matrix[1,1] * _matrix[0,2],
				s4 = _matrix[0,1] * _matrix[1,3] - _matrix[1,1] * _matrix[0,3],
				s5 = _matrix[0,2] * _matrix[1,3] - _matrix[1,2] * _matrix[0,3],
				c0 = _matrix[2,2] * _matrix[3,3] - _matrix[3,2] * _matrix[2,3],
				c1 = _matrix[2,1] * _matrix[3,3] - _matrix[3,1] * _matrix[2,3],
				c2 = _matrix[2,1] * _matrix[3,2] - _matrix[3,1] * _matrix[2,2],
				c3 = _matrix[2,0] * _matrix[3,3] - _matrix[3,0] * _matrix[2,3],
				c4 = _matrix[2,0] * _matrix[3,2] - _matrix[3,0] * _matrix[2,2],
				c5 = _matrix[2,0] * _matrix[3,1] - _matrix[3,0] * _matrix[2,1],
				v = 1.0f / (s0 * c0 - s1 * c1 + s2 * c2 + s3 * c3 - s4 * c4 + s5 * c5);

			// Each entry is a cofactor built from the same minors and scaled by v. The result is a
			// new matrix, and this one is left unchanged.
			return new Mat4(new[,]
				{
					{ ( _matrix[1,1] * c0 - _matrix[1,2] * c1 + _matrix[1,3] * c2) * v, 
					  (-_matrix[0,1] * c0 + _matrix[0,2] * c1 - _matrix[0,3] * c2) * v, 
					  ( _matrix[3,1] * s5 - _matrix[3,2] * s4 + _matrix[3,3] * s3) * v, 
					  (-_matrix[2,1] * s5 + _matrix[2,2] * s4 - _matrix[2,3] * s3) * v },
					{ (-_matrix[1,0] * c0 + _matrix[1,2] * c3 - _matrix[1,3] * c4) * v, 
					  ( _matrix[0,0] * c0 - _matrix[0,2] * c3 + _matrix[0,3] * c4) * v, 
					  (-_matrix[3,0] * s5 + _matrix[3,2] * s2 - _matrix[3,3] * s1) * v, 
					  ( _matrix[2,0] * s5 - _matrix[2,2] * s2 + _matrix[2,3] * s1) * v },
					{ ( _matrix[1,0] * c1 - _matrix[1,1] * c3 + _matrix[1,3] * c5) * v,
					  (-_matrix[0,0] * c1 + _matrix[0,1] * c3 - _matrix[0,3] * c5) * v, 
					  ( _matrix[3,0] * s4 - _matrix[3,1] * s2 + _matrix[3,3] * s0) * v, 
					  (-_matrix[2,0] * s4 + _matrix[2,1] * s2 - _matrix[2,3] * s0) * v },
					{ (-_matrix[1,0] * c2 + _matrix[1,1] * c4 - _matrix[1,2] * c5) * v, 
					  ( _matrix[0,0] * c2 - _matrix[0,1] * c4 + _matrix[0,2] * c5) * v, 
					  (-_matrix[3,0] * s3 + _matrix[3,1] * s1 - _matrix[3,2] * s0) * v, 
					  ( _matrix[2,0] * s3 - _matrix[2,1] * s1 + _matrix[2,2] * s0) * v }
				});
		}

        /// <summary>
        /// Creates a rotation transform around X axis.
        /// </summary>
		public static Mat4 NewRotateAroundX(double radians)
		{
			var newMatrix = new Mat4();
			// As applied to a point this gives y' = cos·y + sin·z and z' = −sin·y + cos·z, so at
			// π/2 the point (0,1,0) goes to about (0,0,−1).
			newMatrix._matrix[1,1] = (float)(Math.Cos(radians));
			newMatrix._matrix[1,2] = (float)(Math.Sin(radians));
			newMatrix._matrix[2,1] = (float)(-Math.Sin(radians));
			newMatrix._matrix[2,2] = (float)(Math.Cos(radians));
			return newMatrix;
		}
        /// <summary>
        /// Creates a rotation transform around Y axis.
        /// </summary>
		public static Mat4 NewRotateAroundY(double radians)
		{
			var newMatrix = new Mat4();
			// Gives x' = cos·x − sin·z and z' = sin·x + cos·z, so at π/2 the point (1,0,0) goes to
			// about (0,0,1).
			newMatrix._matrix[0,0] = (float)(Math.Cos(radians));
			newMatrix._matrix[0,2] = (float)(-Math.Sin(radians));
			newMatrix._matrix[2,0] = (float)(Math.Sin(radians));
			newMatrix._matrix[2,2] = (float)(Math.Cos(radians));
			return newMatrix;
		}

        /// <summary>
        /// Creates a rotation transform around Z axis.
        /// </summary>
		public static Mat4 NewRotateAroundZ(double radians)
		{
			var newMatrix = new Mat4();
			newMatrix._matrix[0,0] = (float)(Math.Cos(radians));
			newMatrix._matrix[0,1] = (float)(Math.Sin(radians));
			newMatrix._matrix[1,0] = (float)(-Math.Sin(radians));
			newMatrix._matrix[1,1] = (float)(Math.Cos(radians));
			return newMatrix;
		}

        /// <summary>
        /// Creates a rotation transform around X, Y and Z axis.
        /// </summary>
		public static Mat4 NewRotate(double radiansX, double radiansY, double radiansZ)
		{
			// Because operator* reverses order, this is Y·X·Z in conventional notation, so a point
			// is rotated around Z first, then X, then Y.
			return NewRotateAroundZ(radiansZ) * NewRotateAroundX(radiansX) * NewRotateAroundY(radiansY);
		}

        public static Mat4 NewRotateByDegrees(float degreesX, float degreesY, float degreesZ)
        {
            // Converts each angle with ToRadians and defers to NewRotate, so the same Z, X, Y
            // order applies.
            return NewRotate(degreesX.ToRadians(), degreesY.ToRadians(), degreesZ.ToRadians());
        }

        public static Mat4 NewRotateFromDegreesAroundX(float degrees)
        {
            return NewRotateAroundX(degrees.ToRadians());
        }

        public static Mat4 NewRotateFromDegreesAroundY(float degrees)
        {
            return NewRotateAroundY(degrees.ToRadians());
        }

        public static Mat4 NewRotateFromDegreesAroundZ(float degrees)
        {
            return NewRotateAroundZ(degrees.ToRadians());
        }

        /// <summary>
        /// Creates a Translation transform based n the provided parameters.
        /// </summary>
		public static Mat4 NewTranslate(float distX, float distY, float distZ)
		{
			var newMatrix = new Mat4();
			// Offsets go in column 3, which the Vec3 operator adds unscaled, so
			// NewTranslate(1,2,3) moves (0,0,0) to (1,2,3).
			newMatrix._matrix[0,3] = distX;
			newMatrix._matrix[1,3] = distY;
			newMatrix._matrix[2,3] = distZ;
			return newMatrix;
		}

        /// <summary>
        /// Performs a matrix multiplication to produce a new Mat4 containing the results.
        /// </summary>
		public static Mat4 operator* (Mat4 matrix1, Mat4 matrix2)
		{
			var newMatrix = new Mat4();
			for(int i = 0; i < 4; ++i)
			{
				for(int j = 0; j < 4; ++j)
				{
					// Cell (i,j) is row i of matrix2 dotted with column j of matrix1, which is
					// matrix2·matrix1. A*B therefore moves a point by A first, then B. For
					// example, NewTranslate(1,0,0) * NewRotateAroundZ(π/2) takes (0,0,0) to
					// (1,0,0), then rotates it to about (0,−1,0).
					newMatrix._matrix[i,j] = (matrix2._matrix[i,0] * matrix1._matrix[0,j]) + 
											 (matrix2._matrix[i,1] * matrix1._matrix[1,j]) + 
											 (matrix2._matrix[i,2] * matrix1._matrix[2,j]) + 
										 	 (matrix2._matrix[i,3] * matrix1._matrix[3,j]);
				}
			}
			return newMatrix;
		}

        /// <summary>
        /// Transformation of a Vec3 instance with matrix provided.
        /// </summary>
        public static Vec3 operator* (Mat4 matrix1, Vec3 vec)
		{
			// The point is treated as having w = 1, so column 3 always adds in. Row 3 is never
			// read, so no perspective divide happens.
			float x = vec.X * matrix1._matrix[0,0] + vec.Y * matrix1._matrix[0,1] + vec.Z * matrix1._matrix[0,2] + matrix1._matrix[0,3];
			float y = vec.X * matrix1._matrix[1,0] + vec.Y * matrix1._matrix[1,1] + vec.Z * matrix1._matrix[1,2] + matrix1._matrix[1,3];
			float z = vec.X * matrix1._matrix[2,0] + vec.Y * matrix1._matrix[2,1] + vec.Z * matrix1._matrix[2,2] + matrix1._matrix[2,3];
			return new Vec3(x, y, z);
		}

		public override string ToString()
		{
			// Writes each row as "(" plus every value followed by a comma, then "), ". The
			// identity gives "(1,0,0,0,), (0,1,0,0,), …" with a trailing separator.
			string res = "";
			for(int i = 0; i < 4; ++i)
			{
				string row = "(";
				for(int j = 0; j < 4; ++j)
				{
					row += _matrix[i,j] + ",";
				}
				res += row + "), ";
			}
			return res;
		}
	}
}

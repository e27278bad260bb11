/*
 * Mutable 2x2 float matrix indexed [row, column], with arithmetic operators, scale and rotation
 * factories, a determinant and an inverse. ColumnUtil reads and writes columns as Vector3 and
 * applies the matrix to a column vector.
 */
using UnityEngine;

namespace ZaldeTia {
	public class Matrix2x2 {
		public static readonly Matrix2x2 identity = new Matrix2x2(1, 0, 0, 1);
		public static readonly Matrix2x2 zero = new Matrix2x2(0, 0, 0, 0);
		
		/// <summary>
		/// Holds the matrix by reference, so SetAxis writes straight into its elements; the third
		/// component is ignored on write and is 0 on read.
		/// </summary>
		public class ColumnUtil {
			private Matrix2x2 matrix;
			
			public ColumnUtil(Matrix2x2 matrix) {
				this.matrix = matrix;
			}
			
			public Vector3 GetAxis(int column) {
				return new Vector3(matrix[0,column],matrix[1,column], 0);
			}
			public void SetAxis(int column, Vector3 vec) {
				matrix[0,column] = vec[0];
				matrix[1,column] = vec[1];
			}
			
			public Vector3 Transform(Vector3 vec) {
				return new Vector3(matrix[0,0]*vec[0]+matrix[0,1]*vec[1],
				                   matrix[1,0]*vec[0]+matrix[1,1]*vec[1],
				                   0);
			}
			
			/// <summary>
			/// Returns mat2*mat1, so transforming by the result applies mat1 first, then mat2.
			/// </summary>
			public static Matrix2x2 Composite(Matrix2x2 mat1, Matrix2x2 mat2){
				return mat2*mat1;
			}
		}
		
		float[,] elements;
		public float this[int row, int column] {
			get { return elements[row, column]; }
			set { elements[row, column] = value; }
		}
		
		public Matrix2x2() {
			elements = new float[2,2];
		}
		
		public Matrix2x2(float e00, float e01, float e10, float e11) : this() {
			this[0,0] = e00;
			this[0,1] = e01;
			this[1,0] = e10;
			this[1,1] = e11;
		}
		
		public Matrix2x2(Matrix2x2 mat) : this(mat[0,0], mat[0,1], mat[1,0], mat[1,1]) {
		}
		
		/// <summary>
		/// Created on first use and reused on later calls.
		/// </summary>
		private ColumnUtil cachedColumn;
		public ColumnUtil Column {
			get {
				if (cachedColumn == null) {
					cachedColumn = new ColumnUtil(this);
				}
				return cachedColumn;
			}
		}
		
		public override bool Equals (object obj)
		{
			if (obj == null) return false;
			
			var other = obj as Matrix2x2;
			if (other == null) return false;
			
			// Elements are compared exactly, with no tolerance.
			return this[0,0] == other[0,0] && this[0,1] == other[0,1] && this[1,0] == other[1,0] && this[1,1] == other[1,1]; 
		}
		
		public override int GetHashCode ()
		{
			// Every matrix hashes to 0, so matrices that Equals calls equal always share a hash.
			return 0;
		}
		
		public static Matrix2x2 Scale(float xScale, float yScale) {
			return new Matrix2x2(xScale, 0, 0, yScale);
		}
		public static Matrix2x2 Rotation(float degree) {
			float radian = degree * Mathf.Deg2Rad;
			float cos = Mathf.Cos(radian);
			float sin = Mathf.Sin(radian);
			// Counterclockwise for column vectors: 90 degrees gives [0,-1;1,0], which turns (1,0)
			// into (0,1).
			return new Matrix2x2(cos, -sin, sin, cos);
		}
		
		
		public float Determinant() {
			return elements[0,0]*elements[1,1]-elements[0,1]*elements[1,0];
		}

		public Matrix2x2 Inverse() {
			float det = Determinant();
			
			// A determinant within Mathf.Epsilon of zero returns the shared zero instance;
			// otherwise the adjugate is scaled by 1/det, so diag(2,4) gives diag(0.5,0.25).
			if(Mathf.Abs(det) <= Mathf.Epsilon) {
				return Matrix2x2.zero;
			}
			
			float invDet = 1.0f/det;
			return new Matrix2x2(elements[1,1]*invDet,-elements[0,1]*invDet,
			                     -elements[1,0]*invDet,elements[0,0]*invDet);
		}
		
		public static Matrix2x2 operator* (float a, Matrix2x2 mat) {
			return new Matrix2x2(a*mat[0,0], a*mat[0,1], a*mat[1,0], a*mat[1,1]);
		}
		
		public static Matrix2x2 operator* (Matrix2x2 mat, float a) {
			return a*mat;
		}
		
		public static Matrix2x2 operator+ (Matrix2x2 lhs, Matrix2x2 rhs) {
			return new Matrix2x2(lhs[0,0]+rhs[0,0], lhs[0,1]+rhs[0,1], lhs[1,0]+rhs[1,0], lhs[1,1]+rhs[1,1]);
		}
		
		public static Matrix2x2 operator- (Matrix2x2 lhs, Matrix2x2 rhs) {
			return lhs + -1*rhs;
		}
		
		public static Matrix2x2 operator* (Matrix2x2 lhs, Matrix2x2 rhs) {
			// Each element is a row of lhs times a column of rhs.
			return new Matrix2x2(lhs[0,0]*rhs[0,0]+lhs[0,1]*rhs[1,0], lhs[0,0]*rhs[0,1]+lhs[0,1]*rhs[1,1], lhs[1,0]*rhs[0,0]+lhs[1,1]*rhs[1,0], lhs[1,0]*rhs[0,1]+lhs[1,1]*rhs[1,1]);
		}
		
		public override string ToString() {
			return "[\n  "+elements[0,0]+", "+elements[0,1]+",\n  "+elements[1,0]+", "+elements[1,1]+"\n]";
		}
	}
}

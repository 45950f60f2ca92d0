// Stand-in for the Live2D Cubism 2 runtime core (a renderer: not rebuilt): the rectangle, point and
// 4x4 matrix math that the clipping manager uses.
namespace live2d
{
	/// <summary>A struct: the clipping manager's rectangle fields are used without being constructed.</summary>
	public struct LDRectF
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public void setRect(float x, float y, float w, float h)
		{
			this.x = x;
			this.y = y;
			this.width = w;
			this.height = h;
		}

		public void setRect(LDRectF r)
		{
			setRect(r.x, r.y, r.width, r.height);
		}

		/// <summary>Grows the rectangle by dw on the left and right and by dh on the top and bottom.</summary>
		public void expand(float dw, float dh)
		{
			x -= dw;
			y -= dh;
			width += dw * 2;
			height += dh * 2;
		}

		public float getRight()
		{
			return x + width;
		}

		public float getBottom()
		{
			return y + height;
		}
	}

	/// <summary>Only declared by the clipping manager (an unused scratch field).</summary>
	public struct LDPointF
	{
	}

	/// <summary>
	/// A 4x4 matrix kept column-major like Unity's Matrix4x4 indexer (index = row + column * 4).
	/// translate and scale multiply on the right (M = M * T), so the last call applies to a point first.
	/// </summary>
	public class LDMatrix44
	{
		float[] _m = new float[16];

		public LDMatrix44()
		{
			identity();
		}

		public void identity()
		{
			for (int i = 0; i < 16; i++)
			{
				_m[i] = (i % 5 == 0) ? 1 : 0;
			}
		}

		public void translate(float x, float y, float z)
		{
			for (int r = 0; r < 4; r++)
			{
				_m[12 + r] += _m[r] * x + _m[4 + r] * y + _m[8 + r] * z;
			}
		}

		public void scale(float x, float y, float z)
		{
			for (int r = 0; r < 4; r++)
			{
				_m[r] *= x;
				_m[4 + r] *= y;
				_m[8 + r] *= z;
			}
		}

		public void setMatrix(LDMatrix44 m)
		{
			System.Array.Copy(m._m, _m, 16);
		}

		/// <summary>The matrix's own array; callers copy from it.</summary>
		public float[] getArray()
		{
			return _m;
		}
	}
}

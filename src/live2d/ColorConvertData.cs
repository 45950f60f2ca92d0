/*
 * Holds a color conversion method type, two line levels and a 16-value matrix.
 */
using UnityEngine;


namespace live2d
{

	public class ColorConvertData
	{

		public ColorConvertMethod methodType;

		public float mainLineHigh = 1f;
		public float mainLineLow = 0.5f;


		protected float[] matrix = new float[16];

		/// <summary>
		/// Copies exactly 16 values; an array of any other length is ignored.
		/// </summary>
		public void setMatrix( float[] m )
		{
			if (m.Length != 16)
			{
				return;
			}

			for (int i = 0; i < 16; i++)
			{
				matrix[i] = m[i];
			}
		}


		/// <summary>
		/// Returns the stored array itself, not a copy.
		/// </summary>
		public float[] getMatrix()
		{
			return matrix;
		}

		public override string ToString()
		{
			return base.ToString() + string.Format(" type:{0}", methodType.ToString());
		}


	}



}

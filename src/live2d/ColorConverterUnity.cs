using UnityEngine;

namespace live2d
{
	public class ColorConverterUnity : ColorConverter
	{


		protected Texture2D convertTexture;

        protected Matrix4x4 matrixCache;
		protected bool matrixCacheValid;

		public void setTexture(Texture2D tex)
		{
			convertTexture = tex;
		}

		public Texture2D getTexture()
		{
			return convertTexture;
		}


		public Matrix4x4 getConvertMatrix()
		{
			// While matrixCacheValid is true the cached matrix is returned as is; clearCache
			// sets it false so the next call copies data's matrix again.
			if (matrixCacheValid)
			{
				return matrixCache;
			}

			float[] array = data.getMatrix();

			for (int i = 0; i < 16; i++)
			{
				matrixCache[i] = array[i];
			}

			matrixCacheValid = true;
			return matrixCache;
		}


		public override void clearCache()
		{
			matrixCacheValid = false;
		}
	}

}

// Stand-in for the Live2D Cubism 2 runtime core (a renderer: not rebuilt): the renderer-independent
// draw state that src/live2d's DrawParam_Unity/UnityDM build on, and the per-drawable cached mesh.
using System.Collections.Generic;
using UnityEngine;

namespace live2d
{
	public abstract class DrawParam
	{
		public enum ClippingMethod
		{
			Alpha,
			BufferPre
		}

		public static ClippingMethod CLIP_METHOD = ClippingMethod.BufferPre;

		/// <summary>Model to screen, column-major like Matrix4x4's indexer.</summary>
		protected float[] matrix = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
		protected int drawStep;
		internal int clippingProcess;
		protected bool culling;
		protected int colorGroupNo = -1;
		protected float baseRed = 1;
		protected float baseGreen = 1;
		protected float baseBlue = 1;
		protected float baseAlpha = 1;
		protected bool isTextureColorDirty;
		protected List<TextureInfo> texturesInfo = new List<TextureInfo>();
		protected int anisotropy;
		protected bool premultipliedAlpha;
		protected Dictionary<int, ColorConverter> colorConverterList = new Dictionary<int, ColorConverter>();

		public void setMatrix(float[] m)
		{
			System.Array.Copy(m, matrix, 16);
		}

		public float[] getMatrix()
		{
			return matrix;
		}

		public void setCulling(bool culling)
		{
			this.culling = culling;
		}

		public void setColorGroupNo(int no)
		{
			this.colorGroupNo = no;
		}

		/// <summary>Makes sure texture slot no has a tint entry (white by default).</summary>
		protected void createTextureInfo(int no)
		{
			while (texturesInfo.Count <= no)
			{
				texturesInfo.Add(new TextureInfo());
			}
		}

		public void releaseDrawParam_testImpl()
		{
			texturesInfo.Clear();
			colorConverterList.Clear();
		}

		/// <summary>The colour converter of a colour group, made on first use; null for no group.</summary>
		internal virtual ColorConverter getColorConverter(int index)
		{
			if (index < 0)
			{
				return null;
			}
			ColorConverter cc;
			if (!colorConverterList.TryGetValue(index, out cc))
			{
				cc = new ColorConverterUnity();
				colorConverterList[index] = cc;
			}
			return cc;
		}

		public abstract void setupDraw();

		public abstract void setCurrentDDID(DrawDataID id);

		public abstract int generateModelTextureNo();

		public abstract void releaseModelTextureNo(int no);

		public abstract void drawTexture(int textureNo, int indexCount, ushort[] indexArray, float[] vertexArray, float[] uvArray, float opacity, int colorType);

		public abstract void drawLast();

		internal abstract void clearCache(string drawID);
	}

	public class TextureInfo
	{
		public float r = 1;
		public float g = 1;
		public float b = 1;
	}

	/// <summary>One drawable's mesh, kept between frames and updated in place.</summary>
	internal class DrawCommand
	{
		public CombineInstance combine;
		public Color color;
		public Vector3[] vertices;
		public Color[] colors;

		public void setMesh(Mesh mesh)
		{
			combine.mesh = mesh;
			combine.transform = Matrix4x4.identity;
			vertices = mesh.vertices;
			colors = mesh.colors;
			color = colors.Length > 0 ? colors[0] : Color.white;
		}

		public void releaseDrawCommand()
		{
			if (combine.mesh != null)
			{
				UtUnity.destroy(combine.mesh);
				combine.mesh = null;
			}
		}
	}
}

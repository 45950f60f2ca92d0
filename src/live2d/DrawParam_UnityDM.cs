/*
 * Gives each uploaded mesh its own flat depth and submits every non-empty batch through the shared
 * Live2DShaderUnity2 on a chosen Unity layer.
 */
using System;
using UnityEngine;
namespace live2d
{
	internal class DrawParam_UnityDM : DrawParam_UnityBase
	{
		private static bool firstError_drawMeshInNotUpdate = true;
		protected Live2DShaderUnity2 shader;
		private int layer = 0;
		private float depthTest = 0;
		private const float DELTA_Z = 0.01f;

		public DrawParam_UnityDM() : base()
		{
			shader = Live2DShaderUnity2.getInstance();
		}

		public override void releaseDrawParam_testImpl()
		{
			base.releaseDrawParam_testImpl();
		}

		public override void setupDraw()
		{
			base.setupDraw();
			this.depthTest = 0;
			if (0 < this.anisotropy)
			{
				this.shader.setAnisoLevel(this.anisotropy);
			}
		}

		/// <summary>
		/// All vertices of a mesh share one z, which steps by 0.01 per mesh and resets in
		/// setupDraw, so the third mesh gets 0.02.
		/// </summary>
		protected override void updateZ(Vector3[] vertices)
		{
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i].z = this.depthTest;
			}
			this.depthTest += DELTA_Z;
		}

		public override void drawLast()
		{

			// Skips empty batches and texture numbers without a slot; setup must come before draw,
			// which uses the material it selects.
			for (int i = 0, len = this.batches.Count; i < len; i++){
				DrawCommandBatch batch = this.batches[i];
				if (batch.commands.Count == 0)
				{
					continue;
				}
				int textureNo = batch.textureNo;
				if (this.textures.Count <= textureNo)
				{
					continue;
				}
				Texture2D texture = this.textures[textureNo];
				shader.setup(this, batch, texture, premultipliedAlpha);
				shader.draw(batch, unityMatrix, null, layer);
			}
		}

		public void setLayer(int layer)
		{
			this.layer = layer;
		}

		public int getLayer()
		{
			return this.layer;
		}
	}
}

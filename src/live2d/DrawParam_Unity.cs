/*
 * Unity draw parameters, with a constructor flag that marks the instance used for the clipping
 * mask pass. drawLast sends each non-empty batch to the shared shader together with its texture.
 */
using UnityEngine;

namespace live2d
{
	class DrawParam_Unity : DrawParam_UnityBase
	{
		bool drawParamForSetupClip = false;

		static bool firstError_drawMeshNowInUpdate = true;

		public DrawParam_Unity(bool drawParamForSetupClip)
		{
			this.drawParamForSetupClip = drawParamForSetupClip;
		}

		public override void releaseDrawParam_testImpl()
		{
			base.releaseDrawParam_testImpl();
		}



		public override void setupDraw()
		{
			base.setupDraw();
			// Anisotropy is passed to the shader only when it is positive.
			if (0 < anisotropy)
			{
				Live2DShaderUnity2.getInstance().setAnisoLevel(anisotropy);
			}

		}

		/// <summary>
		/// Flattens every vertex to z 0.
		/// </summary>
		protected override void updateZ(Vector3[] vertices)
		{
			int count = vertices.Length;
			for (int i = 0; i < count; i++)
			{
				vertices[i].z = 0;
			}
		}



		public override void drawLast()
		{
			Live2DShaderUnity2 shader = Live2DShaderUnity2.getInstance();

			int batchCount = batches.Count;
			for (int bi = 0; bi < batchCount; bi++)
			{
				DrawCommandBatch batch = batches[bi];

				if (batch.commands.Count == 0) continue;

				// Batches whose texture number is at or past textures.Count are skipped; with
				// three textures, number 3 is not drawn.
				int texNo = batch.textureNo;
				if (textures.Count > texNo)
				{
					Texture2D tex = textures[texNo];
					shader.setup(this, batch, tex, premultipliedAlpha);
					shader.draw(batch, unityMatrix, null, 0);
				}

            }
		}




		internal override ColorConverter getColorConverter(int index)
		{
			// A negative index gives null; otherwise a converter is created on the first request
			// for that index and the same one is returned afterwards.
			if( index < 0 )
			{
				return null;
			}


			if( !colorConverterList.ContainsKey( index ) )
			{
				colorConverterList[ index ] = new ColorConverterUnity();
			}

			return colorConverterList[ index ]; 
		}


    }
}

/*
 * Groups draw commands that share one drawing state, with a dynamic mesh for the batch.
 * enableBatch tells whether a next command's state matches this batch, getCombines gives each
 * command's combine entry in order, and toStringVerbose lists the batch and its commands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace live2d
{
	class DrawCommandBatch
	{
		public Mesh mesh;

		public int textureNo;
		public int colorGroupNo;
		public int clippingProcess;

		public bool culling;
		public int colorType;


		public ClippingManagerUnity.ClipContext clipBufPre_clipContextMask;
		public ClippingManagerUnity.ClipContext clipBufPre_clipContextDraw;

		public List<DrawCommand> commands;

		public DrawCommandBatch()
		{
			mesh = new Mesh();
			mesh.MarkDynamic();
			mesh.Optimize();
			commands = new List<DrawCommand>();

			// -1 matches no texture number of 0 or more, so the batch accepts no such command
			// until its state is set.
			textureNo = -1;
			culling = false;
			colorType = 0;
			clippingProcess = 0;
		}

		public void releaseDrawCommandBatch_testImpl()
		{
			UtUnity.destroy(mesh);
		}

		CombineInstance[] combinesCache;

		/// <summary>
		/// Reuses the cached array when the command count is unchanged and allocates a new one
		/// otherwise. It is refilled and returned on every call, so an array from an earlier call
		/// changes with it.
		/// </summary>
		public CombineInstance[] getCombines()
		{
			int count = commands.Count;
			int cacheCount;
			if (combinesCache == null)
			{
				cacheCount = 0;
			}
			else
			{
				cacheCount = combinesCache.Length;
			}

			if (count != cacheCount)
			{
				combinesCache = new CombineInstance[count];
			}

			for (int i = 0; i < count; i++)
			{
				combinesCache[i] = commands[i].combine;
			}
			return combinesCache;
		}

		public bool enableBatch(int nextTextureNo, bool nextCulling, int nextColorType, int nextColorGroupNo, int nextClippingProcess,
								ClippingManagerUnity.ClipContext nextClipBufPre_clipContextMask, ClippingManagerUnity.ClipContext nextClipBufPre_clipContextDraw)
		{
            // True only when all seven values match. Clip contexts are compared by reference, so
            // two contexts with equal content still lead to separate batches.
            if (textureNo != nextTextureNo || culling != nextCulling || colorType != nextColorType || colorGroupNo != nextColorGroupNo ||
                clippingProcess != nextClippingProcess || clipBufPre_clipContextMask != nextClipBufPre_clipContextMask ||
                clipBufPre_clipContextDraw != nextClipBufPre_clipContextDraw)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


		/// <summary>
		/// numTab adds that many extra tabs before each command line.
		/// </summary>
		public string toStringVerbose(int numTab = 0)
		{
			string text = string.Format("DrawCommandBatch texture:{0} colorGroupNo:{1} culling:{2} colorType:{3} clip:{4} length:{5}",
				textureNo, colorGroupNo, culling, colorType, clippingProcess, commands.Count);


			for (int i = 0; i < commands.Count; i++)
			{
				text += "\n\t";
				for (int p = 0; p < numTab; p++)
				{
					text += "\t";
				}
				text += commands[i].ToString();
			}

			return text;
		}

	}
}

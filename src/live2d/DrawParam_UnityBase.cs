/*
 * Collects a frame's textured meshes into draw batches for rendering in Unity. setupDraw empties
 * the batches and copies the model matrix. Each drawTexture call then finds a per-drawable
 * DrawCommand whose Mesh persists across frames, builds or updates its vertices and colors, and
 * appends it to the current batch. A new batch opens when texture, culling, color type, color
 * group or clipping state changes. Texture slots are tracked in a list plus a reservation map, and
 * subclasses supply depth through updateZ and the actual submission through drawLast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace live2d
{
	using ClipContext = live2d.ClippingManagerUnity.ClipContext;

	internal abstract class DrawParam_UnityBase : DrawParam
	{
		/// <summary>
		/// Highest number generateModelTextureNo will try, so numbers 0 through 9999 can be handed
		/// out.
		/// </summary>
		internal const int MAX_TEXTURE = 9999;

		/// <summary>
		/// Keyed by the draw data ID string, so each drawable keeps its Mesh and arrays from frame
		/// to frame until clearCache removes it.
		/// </summary>
		protected Dictionary<string, DrawCommand> commandsCache;
		/// <summary>
		/// Reused across frames: setupDraw empties each batch's command list, but the list of
		/// batches itself only grows.
		/// </summary>
		protected List<DrawCommandBatch> batches;
		protected DrawDataID currentDDID;

		/// <summary>
		/// Batch currently being filled; getDrawBatch advances it when the next mesh cannot join.
		/// </summary>
		protected int batchIndex;
		protected List<Texture2D> textures;
		/// <summary>
		/// Marks numbers handed out by generateModelTextureNo before a texture is set, so two calls
		/// cannot return the same free slot.
		/// </summary>
		protected Dictionary<int, bool> reserveTextureNo = new Dictionary<int, bool>();
		protected Matrix4x4 unityMatrix;

		/// <summary>
		/// Mask-pass and draw-through-mask contexts, copied onto each batch and passed to
		/// enableBatch when deciding whether a mesh may join it.
		/// </summary>
		protected ClipContext clipBufPre_clipContextMask = null;
		protected ClipContext clipBufPre_clipContextDraw = null;

		public DrawParam_UnityBase() : base()
		{
			this.commandsCache = new Dictionary<string, DrawCommand>();
			this.batches = new List<DrawCommandBatch>();
			this.textures = new List<Texture2D>();
			this.unityMatrix = new Matrix4x4();
		}

		/// <summary>
		/// Releases every cached command and every batch after the base release; the cached
		/// commands stay in the dictionary.
		/// </summary>
		public virtual void releaseDrawParam_testImpl()
		{
			base.releaseDrawParam_testImpl();
			foreach (DrawCommand c in this.commandsCache.Values)
			{
				c.releaseDrawCommand();
			}
			foreach (DrawCommandBatch b in this.batches)
			{
				b.releaseDrawCommandBatch_testImpl();
			}
		}

		internal void setClipBufPre_clipContextForMask(ClipContext clip)
		{
			this.clipBufPre_clipContextMask = clip;
		}

		internal void setClipBufPre_clipContextForDraw(ClipContext clip)
		{
			this.clipBufPre_clipContextDraw = clip;
		}

		/// <summary>
		/// Reads through Matrix4x4's single-index accessor, which Unity orders column-major;
		/// setupDraw later copies the result into unityMatrix.
		/// </summary>
		public void setMatrix(Matrix4x4 m)
		{
			for (int i = 0; i < 16; i++)
			{
				this.matrix[i] = m[i];
			}
		}

		/// <summary>
		/// Must run at the start of each frame, before any drawTexture: it empties batch contents,
		/// restarts the batch and step counters and forgets the current draw data ID.
		/// </summary>
		public override void setupDraw()
		{
			for (int i = 0, len = this.batches.Count; i < len; i++)
			{
				this.batches[i].commands.Clear();
			}
			this.drawStep = 0;
			this.batchIndex = 0;
			this.currentDDID = null;

			for (int j = 0; j < 16; j++)
			{
				this.unityMatrix[j] = this.matrix[j];
			}
		}

		public List<Texture2D> getTextures()
		{
			return this.textures;
		}

		protected bool enableDrawTexture(int textureNo, int vertexCount_, ushort[] indexArray, float[] vertexArray, float[] uvArray, float opacity, int colorType)
		{
			// Opacity below 0.01 is skipped only outside mask and clipping passes, where the mesh
			// still shapes the mask; e.g. opacity 0.005 with no mask context and clippingProcess 0
			// returns false.
			if (opacity < 0.01 && clipBufPre_clipContextMask == null && clippingProcess == 0)
			{
				return false;
			}
			if (this.textures.Count <= textureNo)
			{
				return false;
			}
			return true;
		}

		public void setTexture(int textureNo, Texture2D texture)
		{
			// Pads with nulls so the index exists: with 2 entries, setTexture(4, t) adds slots 2,
			// 3 and 4, then stores t in slot 4.
			if (this.textures.Count < textureNo + 1)
			{
				for (int i = this.textures.Count; i < textureNo + 1; i++)
				{
					this.textures.Add(null);
				}
			}
			this.textures[textureNo] = texture;
			createTextureInfo(textureNo);
		}

		public override void setCurrentDDID(DrawDataID id)
		{
			this.currentDDID = id;
		}

		/// <summary>
		/// Returns the lowest number whose slot holds no texture and is not reserved, then reserves
		/// it; e.g. textures [t0, null] with slot 1 reserved gives 2. Logs and returns -1 once 0
		/// through 9999 are all taken.
		/// </summary>
		public override int generateModelTextureNo()
		{
			int ret = -1;
			for (int i = 0;; i++)
			{
				if (MAX_TEXTURE < i)
				{
					UtDebug.println("error generate tex no");
					return -1;
				}

				bool find = false;
				if (this.textures.Count > i && this.textures[i] != null)
				{
					find = true;
				}
				else if (this.reserveTextureNo.ContainsKey(i) && this.reserveTextureNo[i])
				{
					find = true;
				}

				if (!find)
				{
					ret = i;
					break;
				}
			}
			this.reserveTextureNo[ret] = true;
			return ret;
		}

		/// <summary>
		/// Clears both the texture and the reservation, so generateModelTextureNo can hand this
		/// number out again.
		/// </summary>
		public override void releaseModelTextureNo(int no)
		{
			releaseTexture(no);
			if (this.reserveTextureNo.ContainsKey(no))
			{
				this.reserveTextureNo[no] = false;
			}
		}

		internal void releaseTexture(int no)
		{
			if (this.textures.Count > no)
			{
				this.textures[no] = null;
			}
		}

		internal void releaseTextures()
		{
			for (int i = 0; i < this.textures.Count; i++)
			{
				releaseTexture(i);
			}
		}

		/// <summary>
		/// Switches the group's converter to color-list mode; Live2DShaderUnity2.setup then picks
		/// the color-list shader while the converter has a texture.
		/// </summary>
		public void setConvertTexture(int colorGroupNo, Texture2D texture)
		{
			ColorConverterUnity cc = getColorConverter(colorGroupNo) as ColorConverterUnity;
			cc.data.methodType = ColorConvertMethod.COLOR_LIST;
			cc.setTexture(texture);
		}

		public void preDrawTexture(int textureNo, int vertexCount_, ushort[] indexArray, float[] vertexArray, float[] uvArray, float opacity, int colorType)
		{
		}

		public string toStringVerbose()
		{
			string str = "DrawParam";
			for (int i = 0; i < this.batches.Count; i++)
			{
				str += "\n\t" + this.batches[i].toStringVerbose(1);
			}
			return str;
		}

		/// <summary>
		/// Keeps filling the current batch while enableBatch accepts the new state; otherwise it
		/// moves to the next batch and creates one if needed. The chosen batch's state is then
		/// overwritten, so a batch reused from an earlier frame takes on this frame's settings.
		/// </summary>
		protected DrawCommandBatch getDrawBatch(int textureNo, int colorType)
		{
			if (this.batches.Count <= this.batchIndex)
			{
				this.batches.Add(new DrawCommandBatch());
			}
			else if (!this.batches[this.batchIndex].enableBatch(textureNo, culling, colorType, colorGroupNo, clippingProcess, clipBufPre_clipContextMask, clipBufPre_clipContextDraw))
			{
				this.batchIndex++;
				if (this.batches.Count <= this.batchIndex)
				{
					this.batches.Add(new DrawCommandBatch());
				}
			}
			DrawCommandBatch batch = this.batches[this.batchIndex];
			batch.textureNo = textureNo;
			batch.colorGroupNo = colorGroupNo;
			batch.colorType = colorType;
			batch.culling = culling;
			batch.clippingProcess = clippingProcess;
			batch.clipBufPre_clipContextMask = clipBufPre_clipContextMask;
			batch.clipBufPre_clipContextDraw = clipBufPre_clipContextDraw;
			return batch;
		}

		/// <summary>
		/// Creates and caches a command on the first use of an ID; later calls return that same
		/// instance.
		/// </summary>
		protected DrawCommand getDrawCommand(string id)
		{
			DrawCommand command;
			if (!this.commandsCache.ContainsKey(id))
			{
				command = new DrawCommand();
				this.commandsCache.Add(id, command);
			}
			else
			{
				command = this.commandsCache[id];
			}
			return command;
		}

		/// <summary>
		/// setCurrentDDID must come first, since the command is looked up by the current ID's
		/// string. The first draw of an ID builds a Mesh; later draws only rewrite vertices and,
		/// when needed, colors. drawStep counts accepted meshes.
		/// </summary>
		public override void drawTexture(int textureNo, int vertexCount_, ushort[] indexArray, float[] vertexArray, float[] uvArray, float opacity, int colorType)
		{
			if (!enableDrawTexture(textureNo, vertexCount_, indexArray, vertexArray, uvArray, opacity, colorType))
			{
				return;
			}
			string id = this.currentDDID.ToString();
			Color baseColor = new Color(baseRed, baseGreen, baseBlue, baseAlpha);
			DrawCommand command = getDrawCommand(id);
			if (command.combine.mesh == null)
			{
				command.setMesh(createMesh(vertexArray, uvArray, indexArray, opacity, baseColor));
			}
			else
			{
				updateMesh(command, vertexArray, uvArray, indexArray, opacity, baseColor, texturesInfo[textureNo]);
			}
			DrawCommandBatch batch = getDrawBatch(textureNo, colorType);
			batch.commands.Add(command);
			this.drawStep++;
		}

		private void updateMesh(DrawCommand command, float[] vertexArray, float[] uvArray, ushort[] indexArray, float opacity, Color baseColor, TextureInfo tInfo)
		{
			Mesh mesh = command.combine.mesh;
			Color color = command.color;
			Vector3[] vertices = command.vertices;

			// The cached vertices array, built on first draw, fixes the vertex count; vertexArray
			// is interleaved, so vertex i reads elements 2i and 2i+1.
			int len = vertices.Length;
			for (int i = 0; i < len; i++)
			{
				vertices[i].x = vertexArray[i * 2];
				vertices[i].y = vertexArray[i * 2 + 1];
			}
			updateZ(vertices);
			mesh.vertices = vertices;
			// Colors are rewritten only when the texture tint is marked dirty or the base color or
			// alpha differs; every vertex gets base RGB times the texture's r, g, b and base alpha
			// times opacity.
			if (isTextureColorDirty || color.a != baseAlpha * opacity || color.r != baseRed || color.g != baseGreen || color.b != baseBlue)
			{
				Color[] colors = command.colors;
				int len2 = colors.Length;
				float texR = tInfo.r;
				float texG = tInfo.g;
				float texB = tInfo.b;
				color.a = baseAlpha * opacity;
				color.r = baseRed * texR;
				color.g = baseGreen * texG;
				color.b = baseBlue * texB;
				for (int j = 0; j < len2; j++)
				{
					colors[j] = color;
				}
				mesh.colors = colors;
				isTextureColorDirty = false;
			}
		}

		/// <summary>
		/// Builds a dynamic Mesh with one vertex per x,y pair, z taken from updateZ, and one shared
		/// vertex color: base RGB with alpha scaled by opacity.
		/// </summary>
		public Mesh createMesh(float[] vertexArray, float[] uvArray, ushort[] indexArray, float opacity, Color baseColor)
		{
			Mesh mesh = new Mesh();
			mesh.MarkDynamic();
			mesh.Optimize();

			// create vertices.
			Vector3[] vertices = new Vector3[vertexArray.Length / 2];
			int j;
			for (j = 0; j < vertices.Length; j++)
			{
				vertices[j].x = vertexArray[j * 2];
				vertices[j].y = vertexArray[j * 2 + 1];
			}
			updateZ(vertices);
			// create uv.
			Vector2[] uv = new Vector2[vertexArray.Length / 2];
			for (j = 0; j < uv.Length; j++)
			{
				uv[j].x = uvArray[j * 2 + 0];
				// Flips the vertical texture coordinate, so a source v of 0.25 becomes 0.75.
				uv[j].y = 1 - uvArray[j * 2 + 1];
			}
			// create triangles.
			int[] triangles = new int[indexArray.Length];
			for (j = 0; j < indexArray.Length; j++)
			{
				// Widens the 16-bit indices into the int array that Mesh.triangles takes.
				triangles[j] = indexArray[j];
			}
			Color color = new Color(baseColor.r, baseColor.g, baseColor.b, baseColor.a * opacity);
			Color[] colors = new Color[vertexArray.Length / 2];
			for (j = 0; j < colors.Length; j++)
			{
				colors[j] = color;
			}


			// Vertices go in before triangles because Unity rejects triangle indices past the
			// current vertex count.
			mesh.vertices = vertices;

			mesh.triangles = triangles;
			mesh.uv = uv;
			mesh.colors = colors;
			return mesh;
		}

		/// <summary>
		/// Releases and drops one drawable's cached command, so its next draw builds a fresh Mesh.
		/// </summary>
		internal override void clearCache(string drawID)
		{
			if (this.commandsCache.ContainsKey(drawID))
			{
				this.commandsCache[drawID].releaseDrawCommand();
				this.commandsCache.Remove(drawID);
			}
		}

		/// <summary>
		/// Called once per uploaded mesh, in draw order, to set each vertex's depth.
		/// </summary>
		protected abstract void updateZ(Vector3[] vertices);

		public abstract override void drawLast();
	}
}

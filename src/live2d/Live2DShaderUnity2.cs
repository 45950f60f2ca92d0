/*
 * Singleton that picks and configures a Unity Material for each draw batch and then submits the
 * batch's combined mesh. Materials are created lazily, one per slot of a 36-entry shader-name
 * table, with blend and cull fixed when a slot is first filled; the mask shader has its own slot.
 * setup chooses the mask shader for the mask pass, otherwise a color-converter shader or a normal,
 * add or multiply shader. It adds clipping inputs when drawing through a mask and binds the main
 * texture. draw combines the batch's meshes and either draws them immediately or queues them with
 * what setup left.
 */
using UnityEngine;
namespace live2d
{
	/// <summary>
	/// Unity のシェーダを制御するクラス
	/// </summary>
	internal class Live2DShaderUnity2
	{
		internal class ShaderSet
		{
			internal Material material;
		}

		/// <summary>
		/// Slot bases into SHADER_NAMES; setup adds 1 when clipped and 2 for premultiplied alpha,
		/// so clipped premultiplied HSL uses slot 12+3=15, "Live2D/HSL Normal Masked
		/// PremultipliedAlpha".
		/// </summary>
		private const int SHADER_INDEX_NORMAL = 0;

		private const int SHADER_INDEX_ADD = 4;
		private const int SHADER_INDEX_MULT = 8;
		private const int SHADER_INDEX_HSL = 12;
		private const int SHADER_INDEX_COLORLIST = 24;
		private const int SHADER_BLEND_SRC_ALPHA = 5; // UnityEngine.Rendering.BlendMode.SRC_ALPHA;
		private const int SHADER_BLEND_ONE_MINUS_SRC_ALPHA = 10; //UnityEngine.Rendering.BlendMode.ONE_MINUS_SRC_ALPHA;
		private const int SHADER_BLEND_ONE = 1; // UnityEngine.Rendering.BlendMode.ONE;
		private const int SHADER_BLEND_ZERO = 0; // UnityEngine.Rendering.BlendMode.ZERO;
		private const int SHADER_BLEND_DST_COLOR = 2; // UnityEngine.Rendering.BlendMode.DST_COLOR;
		private const int SHADER_CULL_ON = 2; // UnityEngine.Rendering.CullMode.Back;
		private const int SHADER_CULL_OFF = 0; // UnityEngine.Rendering.CullMode.Off;

		private static Live2DShaderUnity2 instance;
		/// <summary>
		/// Creates the instance on first use; after disposeInstance the next call builds a fresh
		/// one with new materials.
		/// </summary>
		public static Live2DShaderUnity2 getInstance()
		{
			if (instance == null)
			{
				instance = new Live2DShaderUnity2();
				instance.load();
			}
			return instance;
		}

		public static void disposeInstance()
		{
			if (instance!=null)
			{
				instance.release();
				instance = null;
			}
		}
		
		/// <summary>
		/// Four variants per group: plain, masked, premultiplied, masked premultiplied. The first
		/// three groups share shader names and differ only in the blend settings given to
		/// setShaderMode.
		/// </summary>
		private readonly string[] SHADER_NAMES = {
			"Live2D/Live2D", "Live2D/Live2D Masked", "Live2D/Live2D PremultipliedAlpha", "Live2D/Live2D Masked PremultipliedAlpha", "Live2D/Live2D", "Live2D/Live2D Masked", "Live2D/Live2D PremultipliedAlpha", "Live2D/Live2D Masked PremultipliedAlpha", "Live2D/Live2D", "Live2D/Live2D Masked", "Live2D/Live2D PremultipliedAlpha", "Live2D/Live2D Masked PremultipliedAlpha", "Live2D/HSL Normal", "Live2D/HSL Normal Masked", "Live2D/HSL Normal PremultipliedAlpha", "Live2D/HSL Normal Masked PremultipliedAlpha", "Live2D/HSL Add", "Live2D/HSL Add Masked", "Live2D/HSL Add PremultipliedAlpha", "Live2D/HSL Add Masked PremultipliedAlpha", "Live2D/HSL Mult", "Live2D/HSL Mult Masked", "Live2D/HSL Mult PremultipliedAlpha", "Live2D/HSL Mult Masked PremultipliedAlpha", "Live2D/ColorList Normal", "Live2D/ColorList Normal Masked", "Live2D/ColorList Normal PremultipliedAlpha", "Live2D/ColorList Normal Masked PremultipliedAlpha", "Live2D/ColorList Add", "Live2D/ColorList Add Masked", "Live2D/ColorList Add PremultipliedAlpha", "Live2D/ColorList Add Masked PremultipliedAlpha", "Live2D/ColorList Mult", "Live2D/ColorList Mult Masked", "Live2D/ColorList Mult PremultipliedAlpha", "Live2D/ColorList Mult Masked PremultipliedAlpha"
		};
		private ShaderSet[] _shaderSets = new ShaderSet[36];
		private ShaderSet _shaderMask;

		/// <summary>
		/// Set in setup: true for a DrawParam_Unity, which draw renders immediately with the pass
		/// set in setup; otherwise draw queues the mesh with the stored material and property
		/// block.
		/// </summary>
		private bool isDrawMeshNow = true;
		private Material currentMaterial__testImpl;


		/// <summary>
		/// False on iPhone and Android players, where materials and meshes get no hide flags.
		/// </summary>
		private static bool HIDE_FLAGS_DONT_SAVE = (Application.platform != RuntimePlatform.IPhonePlayer) && (Application.platform != RuntimePlatform.Android);
		private static HideFlags HIDE_FLAG = HideFlags.DontSave;
		private static bool DISABLE_CLIP_BUF_PRE = false;

		private MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
		/// <summary>
		/// -1 means no level set yet; otherwise getShaderSet applies it to materials created later.
		/// </summary>
		private int anisoLevel = -1;

		/// <summary>
		/// Property IDs resolved once per instance, so setters need no name lookup on each call.
		/// </summary>
		internal int _Cull = Shader.PropertyToID("_Cull");
		internal int _SrcColor = Shader.PropertyToID("_SrcColor");
		internal int _DstColor = Shader.PropertyToID("_DstColor");
		internal int _SrcAlpha = Shader.PropertyToID("_SrcAlpha");
		internal int _DstAlpha = Shader.PropertyToID("_DstAlpha");

		internal int _MainTex = Shader.PropertyToID("_MainTex");
		internal int _SubTex = Shader.PropertyToID("_SubTex");
		internal int _ConvertMat = Shader.PropertyToID("_ConvertMat");
		internal int _ChannelFlag = Shader.PropertyToID("_ChannelFlag");
		internal int _MaskMatrix = Shader.PropertyToID("_MaskMatrix");
		internal int _Bounds = Shader.PropertyToID("_Bounds");
		internal int _ClipTex = Shader.PropertyToID("_ClipTex");
		internal int _ClipMatrix = Shader.PropertyToID("_ClipMatrix");
		internal int _MainLineHigh = Shader.PropertyToID("_MainLineHigh");
		internal int _MainLineLow = Shader.PropertyToID("_MainLineLow");
		private const string MASK_SHADER_NAME = "Live2D/SetupMask";

		private Live2DShaderUnity2()
		{

		}


		private void load()
		{
		}

		/// <summary>
		/// Caches one material per slot: the blend and cull arguments only take effect when the
		/// slot is first created, and later calls return the cached material unchanged.
		/// </summary>
		internal ShaderSet getShaderSet(int index, int srcC, int dstC, int srcA, int dstA, int cull)
		{
			if (_shaderSets[index] == null)
			{
				_shaderSets[index] = loadShader(SHADER_NAMES[index]);
				setupMaterial(_shaderSets[index].material);
				// A fresh material has no main texture yet; the next setAnisoLevel reaches it.
				if (anisoLevel >= 0 && _shaderSets[index].material.mainTexture != null)
				{
					_shaderSets[index].material.mainTexture.anisoLevel = anisoLevel;
				}
				setShaderMode(_shaderSets[index].material, srcC, dstC, srcA, dstA, cull);
			}
			return _shaderSets[index];
		}

		internal ShaderSet getMaskShaderSet()
		{
			if (_shaderMask == null)
			{
				_shaderMask = loadShader(MASK_SHADER_NAME);
				setupMaterial(_shaderMask.material);
			}
			return _shaderMask;
		}

		/// <summary>
		/// Destroys every created material and empties the slots, so later lookups load materials
		/// again.
		/// </summary>
		internal void release()
		{
			for (int i = _shaderSets.Length - 1; i >= 0; i--)
			{
				if (_shaderSets[i] != null)
				{
					releaseMaterial(_shaderSets[i].material);
					_shaderSets[i].material = null;
					_shaderSets[i] = null;
				}
			}
			if (_shaderMask != null)
			{
				releaseMaterial(_shaderMask.material);
				_shaderMask.material = null;
				_shaderMask = null;
			}
		}

		/// <summary>
		/// Outside iPhone and Android the material gets DontSave so it is kept out of saved scenes;
		/// there its hide flags are cleared.
		/// </summary>
		private static void setupMaterial(Material m)
		{
			if (m == null)
			{
				return;
			}

			if (HIDE_FLAGS_DONT_SAVE)
			{
				m.hideFlags = HIDE_FLAG;
			}
			else
			{
				m.hideFlags = 0;
			}
		}

		private static void releaseMaterial(Material m)
		{
			if (m == null)
			{
				return;
			}
			UtUnity.destroy(m);
		}

		/// <summary>
		/// Shaderロード処理.
		/// 中でmaterialを保持する仕組みなのでDrawParamで保持しない
		/// </summary>
		internal ShaderSet loadShader(string shaderPath)
		{
			Shader shader = Shader.Find(shaderPath);
			Material material = new Material(shader);
			ShaderSet shaderSet = new ShaderSet();
			shaderSet.material = material;
			return shaderSet;
		}

		/// <summary>
		/// Stores the level for materials created later and applies it to each existing material's
		/// main texture, where one is set.
		/// </summary>
		internal void setAnisoLevel(int level)
		{
			this.anisoLevel = level;
			for (int i = this._shaderSets.Length - 1; i >= 0; i--)
			{
				if (_shaderSets[i] != null && _shaderSets[i].material.mainTexture != null)
				{
					this._shaderSets[i].material.mainTexture.anisoLevel = level;
				}
			}
		}

		/// <summary>
		/// The mask pass writes channel, matrix and bounds straight onto the mask material.
		/// Otherwise a color-list converter with a texture or an HSL converter picks the shader;
		/// failing that, colorType picks normal (0), add (1) or multiply (2), and other values fall
		/// to slot 0 below. Drawing through a mask also binds the mask texture, matrix and channel.
		/// </summary>
		public void setup(DrawParam_UnityBase dp, DrawCommandBatch batch, Texture2D texture, bool premultipliedAlpha)
		{
			this.isDrawMeshNow = dp is DrawParam_Unity;
			Material material = null;
			ColorConverterUnity cconv = batch.colorGroupNo < 0 ? null : dp.getColorConverter(batch.colorGroupNo) as ColorConverterUnity;
			if (batch.clipBufPre_clipContextMask != null && !DISABLE_CLIP_BUF_PRE)
			{
				//set up mask
				material = getMaskShaderSet().material;

				Color channelFlag = ClippingManagerUnity.getChannelFlagAsColor(batch.clipBufPre_clipContextMask.layoutChannelNo);
				material.SetColor(_ChannelFlag, channelFlag);
				material.SetMatrix(_MaskMatrix, batch.clipBufPre_clipContextMask.matrixForMask);
				LDRectF bounds = batch.clipBufPre_clipContextMask.layoutBounds;
				// Maps layout bounds from 0..1 to -1..1: a left edge of 0.25 becomes -0.5, and a
				// right edge of 1 stays 1.
				Vector4 bv = new Vector4(bounds.x * 2 - 1, bounds.y * 2 - 1, bounds.getRight() * 2 - 1, bounds.getBottom() * 2 - 1);
				material.SetVector(_Bounds, bv);
			}
			else
			{
				int cull = batch.culling ? Live2DShaderUnity2.SHADER_CULL_ON : Live2DShaderUnity2.SHADER_CULL_OFF;
				bool clip = batch.clipBufPre_clipContextDraw != null && !DISABLE_CLIP_BUF_PRE;
				int shaderSetId = (clip ? 1 : 0) + (premultipliedAlpha ? 2 : 0);
				if (batch.colorGroupNo != -1 && cconv != null)
				{
					switch (cconv.data.methodType)
					{
						default:
							break;
						case ColorConvertMethod.COLOR_LIST:
							if (cconv.getTexture() != null)
							{
								material = getShaderSet(SHADER_INDEX_COLORLIST + shaderSetId, SHADER_BLEND_SRC_ALPHA, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, SHADER_BLEND_ONE, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, cull).material;
								UtUnity.setTexture(isDrawMeshNow, material, this.materialPropertyBlock, _SubTex, cconv.getTexture());
							}
							break;
						case ColorConvertMethod.HSL:
							material = getShaderSet(SHADER_INDEX_HSL + shaderSetId, SHADER_BLEND_SRC_ALPHA, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, SHADER_BLEND_ONE, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, cull).material;
							UtUnity.setMatrix(isDrawMeshNow, material, this.materialPropertyBlock, _ConvertMat, cconv.getConvertMatrix());
							UtUnity.setFloat(isDrawMeshNow, material, this.materialPropertyBlock, _MainLineHigh, cconv.data.mainLineHigh);
							UtUnity.setFloat(isDrawMeshNow, material, this.materialPropertyBlock, _MainLineLow, cconv.data.mainLineLow);
							break;
					}
				}
				// Reached with no converter, an unhandled method, or a color-list converter
				// without a texture.
				if (material == null)
				{
					switch (batch.colorType)
					{
						case 0:
							material = getShaderSet(shaderSetId, SHADER_BLEND_ONE, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, SHADER_BLEND_ONE, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, cull).material;
							break;
						case 1:
							material = getShaderSet(SHADER_INDEX_ADD + shaderSetId, SHADER_BLEND_SRC_ALPHA, SHADER_BLEND_ONE, SHADER_BLEND_ZERO, SHADER_BLEND_ONE, cull).material;
							break;
						case 2:
							material = getShaderSet(SHADER_INDEX_MULT + shaderSetId, SHADER_BLEND_DST_COLOR, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, SHADER_BLEND_ZERO, SHADER_BLEND_ONE, cull).material;
							break;
					}
				}
				if (clip)
				{
					RenderTexture clipTex = batch.clipBufPre_clipContextDraw.getClippingManager().maskRenderTexture;
					UtUnity.setTexture(isDrawMeshNow, material, this.materialPropertyBlock, _ClipTex, clipTex);

					UtUnity.setMatrix(isDrawMeshNow, material, this.materialPropertyBlock, _ClipMatrix, batch.clipBufPre_clipContextDraw.matrixForDraw);

					Color channelFlag = ClippingManagerUnity.getChannelFlagAsColor(batch.clipBufPre_clipContextDraw.layoutChannelNo);
					UtUnity.setColor(isDrawMeshNow, material, this.materialPropertyBlock, _ChannelFlag, channelFlag);
				}
			}
			if (material == null)
			{
				material = getShaderSet(SHADER_INDEX_NORMAL, SHADER_BLEND_SRC_ALPHA, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, SHADER_BLEND_ONE, SHADER_BLEND_ONE_MINUS_SRC_ALPHA, Live2DShaderUnity2.SHADER_CULL_ON).material;
			}

			UtUnity.setTexture(isDrawMeshNow, material, this.materialPropertyBlock, _MainTex, texture);

			// SetPass activates the material for Graphics.DrawMeshNow, which takes no material of
			// its own.
			if (this.isDrawMeshNow)
			{
				material.SetPass(0);
			}
			this.currentMaterial__testImpl = material;
		}

		/// <summary>
		/// Writes blend factors and cull mode into the shader properties; only called when a slot's
		/// material is first created.
		/// </summary>
		private void setShaderMode(Material material, int srcC, int dstC, int srcA, int dstA, int cull)
		{
			material.SetInt(_SrcColor, srcC);
			material.SetInt(_DstColor, dstC);
			material.SetInt(_SrcAlpha, srcA);
			material.SetInt(_DstAlpha, dstA);
			material.SetFloat(_Cull, cull);
		}

		/// <summary>
		/// Combines the batch's command meshes into the batch's shared mesh and draws it with the
		/// given matrix; hide flags go on the mesh only inside the editor.
		/// </summary>
		public void draw(DrawCommandBatch batch, Matrix4x4 matrix, Camera targetCamera, int layer)
		{
			Mesh mesh = batch.mesh;
			if (HIDE_FLAGS_DONT_SAVE && Application.isEditor)
			{
				mesh.hideFlags = HIDE_FLAG;
			}
			else
			{
				mesh.hideFlags = 0;
			}
			mesh.CombineMeshes(batch.getCombines());
			if (this.isDrawMeshNow)
			{
				Graphics.DrawMeshNow(mesh, matrix);
			}
			else
			{
				// Uses the material and property block from the latest setup call, so setup and
				// draw must be called as a pair for each batch.
				Graphics.DrawMesh(mesh, matrix, currentMaterial__testImpl, layer, targetCamera, 0, materialPropertyBlock);
			}
		}
	}
}

// Stand-in for the Live2D Cubism 2 runtime core (a renderer: not rebuilt): the model. A binary moc
// needs the core, so the stand-in reads a moc text of its own (format below) with the canvas size,
// the parameters (min, max, default) and the parts, each with rectangular textured meshes that are
// drawn through src/live2d's DrawParam_Unity and hit-tested by the app's touch code.
//
//   # comment
//   canvas <width> <height>
//   param <id> <min> <max> <default>
//   part <id> [<opacity, default 1>]
//   mesh <drawDataId> <textureNo> <x> <y> <width> <height>   (canvas units, y down; belongs to the last part)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace live2d
{
	public class ParamDefSet
	{
		List<ParamDefFloat> _paramDefList = new List<ParamDefFloat>();

		public List<ParamDefFloat> getParamDefFloatList()
		{
			return _paramDefList;
		}
	}

	public class PartsData
	{
		PartsDataID _id;
		float _initOpacity = 1;
		List<IDrawData> _drawDataList = new List<IDrawData>();

		public PartsData()
		{
		}

		internal PartsData(PartsDataID id, float opacity)
		{
			_id = id;
			_initOpacity = opacity;
		}

		public PartsDataID getPartsDataID()
		{
			return _id;
		}

		public float getInitOpacity()
		{
			return _initOpacity;
		}

		public List<IDrawData> getDrawData()
		{
			return _drawDataList;
		}
	}

	/// <summary>The loaded model data, shared by nothing else: canvas, parameter definitions, parts.</summary>
	public class ModelImpl
	{
		const float DEFAULT_CANVAS_SIZE = 1024;

		float _canvasWidth = DEFAULT_CANVAS_SIZE;
		float _canvasHeight = DEFAULT_CANVAS_SIZE;
		ParamDefSet _paramDefSet = new ParamDefSet();
		List<PartsData> _partsDataList = new List<PartsData>();

		public float getCanvasWidth()
		{
			return _canvasWidth;
		}

		public float getCanvasHeight()
		{
			return _canvasHeight;
		}

		public ParamDefSet getParamDefSet()
		{
			return _paramDefSet;
		}

		public List<PartsData> getPartsDataList()
		{
			return _partsDataList;
		}

		/// <summary>Reads the moc text; blank text gives an empty model on the default canvas.</summary>
		internal static ModelImpl loadText(byte[] buf)
		{
			if (buf == null)
			{
				throw new ArgumentNullException("buf");
			}
			if (buf.Length > 3 && buf[0] == 'm' && buf[1] == 'o' && buf[2] == 'c' && buf[3] < 32)
			{
				throw new NotSupportedException("a binary moc needs the Live2D core; the stand-in reads moc text");
			}
			ModelImpl model = new ModelImpl();
			PartsData part = null;
			string[] lines = Encoding.UTF8.GetString(buf).Split('\n');
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n].Trim().TrimStart('\uFEFF');
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					switch (w[0])
					{
						case "canvas":
							model._canvasWidth = number(w[1]);
							model._canvasHeight = number(w[2]);
							if (model._canvasWidth <= 0 || model._canvasHeight <= 0)
							{
								throw new FormatException("the canvas size must be positive");
							}
							break;
						case "param":
							model._paramDefSet.getParamDefFloatList().Add(new ParamDefFloat(ParamID.getID(w[1]), number(w[2]), number(w[3]), number(w[4])));
							break;
						case "part":
							part = new PartsData(PartsDataID.getID(w[1]), w.Length > 2 ? number(w[2]) : 1);
							model._partsDataList.Add(part);
							break;
						case "mesh":
							if (part == null)
							{
								throw new FormatException("a mesh must follow a part");
							}
							part.getDrawData().Add(new DDRect(DrawDataID.getID(w[1]), (int)number(w[2]), number(w[3]), number(w[4]), number(w[5]), number(w[6])));
							break;
						default:
							throw new FormatException("unknown entry " + w[0]);
					}
				}
				catch (IndexOutOfRangeException)
				{
					throw new FormatException(string.Format("moc line {0}: too few values: {1}", n + 1, line));
				}
				catch (FormatException e)
				{
					throw new FormatException(string.Format("moc line {0}: {1}: {2}", n + 1, e.Message, line));
				}
			}
			return model;
		}

		static float number(string s)
		{
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>A textured rectangle on the canvas: two triangles over the whole texture.</summary>
	internal class DDRect : IDrawData
	{
		static readonly ushort[] INDICES = { 0, 1, 2, 0, 2, 3 };
		static readonly float[] UVS = { 0, 0, 1, 0, 1, 1, 0, 1 };

		DrawDataID _id;
		int _textureNo;
		internal float[] points;

		internal DDRect(DrawDataID id, int textureNo, float x, float y, float w, float h)
		{
			_id = id;
			_textureNo = textureNo;
			points = new float[] { x, y, x + w, y, x + w, y + h, x, y + h };
		}

		public DrawDataID getDrawDataID()
		{
			return _id;
		}

		public void draw(DrawParam dp, ModelContext mdc, IDrawContext cdata)
		{
			dp.setCurrentDDID(_id);
			dp.setCulling(false);
			dp.setColorGroupNo(-1);
			dp.drawTexture(_textureNo, INDICES.Length, INDICES, points, UVS, cdata.interpolatedOpacity * cdata.partsOpacity * cdata.baseOpacity, 0);
		}

		internal class Context : IDrawContext
		{
			internal Context(DDRect src, int partsIndex, float partsOpacity) : base(src)
			{
				this.partsIndex = partsIndex;
				this.partsOpacity = partsOpacity;
				interpolatedOpacity = 1;
			}
		}
	}

	/// <summary>One model instance's drawables and their per-frame contexts, looked up by ID or index.</summary>
	public class ModelContext
	{
		List<IDrawData> _drawDataList = new List<IDrawData>();
		List<IDrawContext> _drawContextList = new List<IDrawContext>();
		Dictionary<DrawDataID, int> _drawDataIndex = new Dictionary<DrawDataID, int>();
		Dictionary<PartsDataID, int> _partsIndex = new Dictionary<PartsDataID, int>();

		internal ModelContext(ModelImpl model)
		{
			List<PartsData> parts = model.getPartsDataList();
			for (int p = 0; p < parts.Count; p++)
			{
				_partsIndex[parts[p].getPartsDataID()] = p;
				foreach (IDrawData dd in parts[p].getDrawData())
				{
					_drawDataIndex[dd.getDrawDataID()] = _drawDataList.Count;
					_drawDataList.Add(dd);
					_drawContextList.Add(new DDRect.Context((DDRect)dd, p, parts[p].getInitOpacity()));
				}
			}
		}

		internal int getDrawDataCount()
		{
			return _drawDataList.Count;
		}

		/// <summary>-1 when the model has no such drawable.</summary>
		public int getDrawDataIndex(DrawDataID id)
		{
			int i;
			return id != null && _drawDataIndex.TryGetValue(id, out i) ? i : -1;
		}

		public IDrawData getDrawData(int i)
		{
			return i >= 0 && i < _drawDataList.Count ? _drawDataList[i] : null;
		}

		public IDrawContext getDrawContext(int i)
		{
			return i >= 0 && i < _drawContextList.Count ? _drawContextList[i] : null;
		}

		internal int getPartsDataIndex(PartsDataID id)
		{
			int i;
			return _partsIndex.TryGetValue(id, out i) ? i : -1;
		}

		/// <summary>The moc text has no deformers, so no deformer is ever found.</summary>
		public int getBaseDataIndex(BaseDataID id)
		{
			return -1;
		}

		public IBaseData getBaseData(int i)
		{
			return null;
		}

		public IBaseContext getBaseContext(int i)
		{
			return null;
		}
	}

	/// <summary>A model instance: its parameter values and part opacities.</summary>
	public abstract class ALive2DModel
	{
		protected ModelImpl modelImpl;
		protected ModelContext modelContext;
		Dictionary<string, float> _params = new Dictionary<string, float>();
		Dictionary<string, float> _partsOpacity = new Dictionary<string, float>();

		protected ALive2DModel(ModelImpl model)
		{
			modelImpl = model;
			modelContext = new ModelContext(model);
			foreach (ParamDefFloat def in model.getParamDefSet().getParamDefFloatList())
			{
				_params[def.getParamID().ToString()] = def.getDefaultValue();
			}
			foreach (PartsData part in model.getPartsDataList())
			{
				_partsOpacity[part.getPartsDataID().ToString()] = part.getInitOpacity();
			}
		}

		public float getCanvasWidth()
		{
			return modelImpl.getCanvasWidth();
		}

		public float getCanvasHeight()
		{
			return modelImpl.getCanvasHeight();
		}

		public void setParamFloat(string id, float value)
		{
			_params[id] = value;
		}

		/// <summary>Moves the value towards the given one by weight (0..1); motions fade in this way.</summary>
		public void setParamFloat(string id, float value, float weight)
		{
			float cur = getParamFloat(id);
			_params[id] = weight >= 1 ? value : cur + (value - cur) * weight;
		}

		/// <summary>The value, or 0 for a parameter that the model neither declares nor was given.</summary>
		public float getParamFloat(string id)
		{
			float v;
			return _params.TryGetValue(id, out v) ? v : 0;
		}

		internal bool hasParam(string id)
		{
			return _params.ContainsKey(id);
		}

		public void setPartsOpacity(string id, float opacity)
		{
			_partsOpacity[id] = opacity;
		}

		public float getPartsOpacity(string id)
		{
			float v;
			return _partsOpacity.TryGetValue(id, out v) ? v : 0;
		}

		/// <summary>-1 when the model has no such part.</summary>
		public int getPartsDataIndex(string id)
		{
			return modelContext.getPartsDataIndex(PartsDataID.getID(id));
		}

		public ModelImpl getModelImpl()
		{
			return modelImpl;
		}

		public ModelContext getModelContext()
		{
			return modelContext;
		}

		/// <summary>A drawable's points (x, y pairs in canvas units), or null for an unknown index.</summary>
		public float[] getTransformedPoints(int drawIndex)
		{
			DDRect dd = modelContext.getDrawData(drawIndex) as DDRect;
			return dd == null ? null : dd.points;
		}

		/// <summary>Clamps the declared parameters to their range and hands the part opacities to the drawables.</summary>
		public void update()
		{
			foreach (ParamDefFloat def in modelImpl.getParamDefSet().getParamDefFloatList())
			{
				string id = def.getParamID().ToString();
				_params[id] = Math.Min(Math.Max(_params[id], def.getMinValue()), def.getMaxValue());
			}
			List<PartsData> parts = modelImpl.getPartsDataList();
			for (int i = 0, n = modelContext.getDrawDataCount(); i < n; i++)
			{
				IDrawContext cdata = modelContext.getDrawContext(i);
				cdata.partsOpacity = getPartsOpacity(parts[cdata.partsIndex].getPartsDataID().ToString());
			}
		}
	}

	public class Live2DModelUnity : ALive2DModel
	{
		DrawParam_Unity _drawParam = new DrawParam_Unity(false);
		int _renderMode = Live2D.L2D_RENDER_DRAW_MESH_NOW;

		Live2DModelUnity(ModelImpl model) : base(model)
		{
		}

		/// <summary>Loads a model from moc text (see the top of this file).</summary>
		public static Live2DModelUnity loadModel(byte[] buf)
		{
			return new Live2DModelUnity(ModelImpl.loadText(buf));
		}

		public void setTexture(int textureNo, Texture2D texture)
		{
			_drawParam.setTexture(textureNo, texture);
		}

		/// <summary>Canvas to world; taken at the next draw.</summary>
		public void setMatrix(Matrix4x4 m)
		{
			_drawParam.setMatrix(m);
		}

		/// <summary>Live2D.L2D_RENDER_DRAW_MESH_NOW: the owner draws from OnRenderObject.</summary>
		public int getRenderMode()
		{
			return _renderMode;
		}

		public void draw()
		{
			_drawParam.setupDraw();
			for (int i = 0, n = modelContext.getDrawDataCount(); i < n; i++)
			{
				IDrawContext cdata = modelContext.getDrawContext(i);
				if (cdata.isAvailable())
				{
					modelContext.getDrawData(i).draw(_drawParam, modelContext, cdata);
				}
			}
			_drawParam.drawLast();
		}
	}
}

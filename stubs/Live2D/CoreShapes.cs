// Stand-in for the Live2D Cubism 2 runtime core (a renderer: not rebuilt): the shapes of the binary
// moc reader, the pivot manager and the deformer bases that src/live2d's deformers and drawables build on.
// The stand-in model (Live2DModel.cs) loads a moc text and none of these objects, so they only
// have to compile; what would need the real core says so.
using System;

namespace live2d
{
	/// <summary>The binary moc object stream; the stand-in reads moc text instead.</summary>
	public class BReader
	{
		static Exception notSupported()
		{
			return new NotSupportedException("the binary moc format needs the Live2D core");
		}

		public int getFormatVersion()
		{
			throw notSupported();
		}

		public object readObject()
		{
			throw notSupported();
		}

		public int readInt()
		{
			throw notSupported();
		}

		public float readFloat()
		{
			throw notSupported();
		}

		public bool readBoolean()
		{
			throw notSupported();
		}

		public int[] readArrayInt()
		{
			throw notSupported();
		}

		public float[] readArrayFloat()
		{
			throw notSupported();
		}
	}

	/// <summary>The parameter pivots an object's values are interpolated over.</summary>
	public class PivotManager
	{
		ParamPivots[] _paramPivotTable;

		internal void initDirect()
		{
			_paramPivotTable = new ParamPivots[0];
		}

		/// <summary>Whether a parameter this object depends on changed since the last call.</summary>
		internal bool checkParamUpdated(ModelContext mdc)
		{
			if (_paramPivotTable == null || _paramPivotTable.Length == 0)
			{
				return false;
			}
			throw new NotSupportedException("parameter pivots need the Live2D core");
		}
	}

	/// <summary>A drawable of a model.</summary>
	public interface IDrawData
	{
		DrawDataID getDrawDataID();

		void draw(DrawParam dp, ModelContext mdc, IDrawContext cdata);
	}

	/// <summary>A deformer (BDBoxGrid is the grid one; the affine one needs the core).</summary>
	public abstract class IBaseData : ISerializableV2
	{
		protected BaseDataID baseDataID;
		protected BaseDataID targetBaseDataID;
		protected float[] pivotOpacity;

		public IBaseData()
		{
		}

		public virtual void readV2(BReader br)
		{
			baseDataID = (BaseDataID)br.readObject();
			targetBaseDataID = (BaseDataID)br.readObject();
		}

		protected void readV2_opacity(BReader br)
		{
			if (br.getFormatVersion() >= FileFormat2.LIVE2D_FORMAT_VERSION_V2_7_OPACITY)
			{
				pivotOpacity = br.readArrayFloat();
			}
		}

		protected void interpolateOpacity(ModelContext mdc, PivotManager pivotMgr, IBaseContext cdata, bool[] outside)
		{
			cdata.interpolatedOpacity = pivotOpacity == null ? 1 : UtInterpolate.interpolateFloat(mdc, pivotMgr, outside, pivotOpacity);
		}

		/// <summary>Whether the deformer has a parent deformer to map its points through.</summary>
		public bool needTransform()
		{
			return targetBaseDataID != null && targetBaseDataID != BaseDataID.DST_BASE_ID();
		}

		public BaseDataID getTargetBaseDataID()
		{
			return targetBaseDataID;
		}

		public abstract IBaseContext init(ModelContext mdc);

		public abstract void setupInterpolate(ModelContext mdc, IBaseContext cdata);

		public abstract void setupTransform(ModelContext mdc, IBaseContext cdata);

		public abstract void transformPoints(ModelContext mdc, IBaseContext cdata, float[] src, float[] dst, int numPoint, int ptOffset, int ptStep);

		public abstract int getType();
	}

	/// <summary>A deformer's per-model state.</summary>
	public class IBaseContext : IContextData
	{
		IBaseData _src;
		bool _available = true;
		bool _outsideParam;
		float _totalOpacity = 1;
		float _totalScale = 1;
		internal float interpolatedOpacity = 1;

		protected IBaseContext(IBaseData src)
		{
			_src = src;
		}

		public bool isAvailable()
		{
			return _available && !_outsideParam;
		}

		public void setAvailable(bool v)
		{
			_available = v;
		}

		public bool isOutsideParam()
		{
			return _outsideParam;
		}

		public void setOutsideParam(bool v)
		{
			_outsideParam = v;
		}

		public float getTotalOpacity()
		{
			return _totalOpacity;
		}

		public void setTotalOpacity(float v)
		{
			_totalOpacity = v;
		}

		public float getInterpolatedOpacity()
		{
			return interpolatedOpacity;
		}

		public float getTotalScale()
		{
			return _totalScale;
		}

		public void setTotalScale_notForClient(float v)
		{
			_totalScale = v;
		}
	}

	/// <summary>Moc object class 68, the affine deformer: needs the core.</summary>
	internal class BDAffine
	{
	}

	/// <summary>Moc object class 142 (avatar parts, format 9): needs the core.</summary>
	internal class AvatarPartsItem
	{
	}
}

/*
 * Holds the per-model, instance-independent part of a drawable: its ID, the deformer it attaches
 * to, draw orders and opacities keyed by pivot, and optional clip IDs. readV2 fills these fields
 * from the model stream in a fixed order and widens the static draw order range that all drawables
 * share. Each frame, setupInterpolate turns the pivot tables into the draw order and opacity
 * stored on an IDrawContext, and getDrawOrder and getOpacity read those back. Subclasses supply
 * context creation, transform and drawing.
 */
namespace live2d {

  /// <summary>
  /// 描画するためのデータのうち、インスタンスごとに変わらないもの
  /// 
  /// DrawData要素
  /// ・描き順が入っている
  /// ・不透明度が入っている
  /// ・Deformer参照が入っている
  /// 　Deformerへの参照が入っているが、これはなくなるかも…
  /// 　参照があることでモデル全体を検索しなくて済むように…
  /// ・Clip参照が入っている
  /// </summary>
  internal abstract class ADrawData : IDrawData, ISerializableV2 {
    public abstract IDrawContext init(ModelContext mdc);
    public abstract void draw(DrawParam dp, ModelContext mdc, IDrawContext cdata);
    public abstract int getType();
    public abstract void setZ_TestImpl(ModelContext mdc, IDrawContext _cdata, float z);
    public abstract void preDraw(DrawParam dp, ModelContext mdc, IDrawContext cdata);

    /// <summary>
    /// Sentinel for DDTextureContext.tmpBaseDataIndex meaning the deformer index has not been
    /// looked up yet.
    /// </summary>
    internal const int BASE_INDEX_NOT_INIT = -2;
    /// <summary>
    /// Starting value of both static draw order bounds before any drawable widens them.
    /// </summary>
    internal const int DEFAULT_ORDER = 500;

    internal const int TYPE_DD_TEXTURE = 2;

    internal const int TYPE_DD_PATH = 3;

    internal const int TYPE_DD_PATH_STROKE = 4;

    // Drawable ID
    protected DrawDataID drawDataID;

    // BaseDataのID
    protected BaseDataID targetBaseDataID;

    protected PivotManager pivotManager;

    protected int averageDrawOrder;

    /// <summary>
    /// Draw order per pivot, interpolated by setupInterpolate; pivotOpacity is laid out the same
    /// way for opacity.
    /// </summary>
    protected int[] pivotDrawOrder;

    protected float[] pivotOpacity;

    // モデルファイルから取得した時は単一の要素を想定して、オブジェクトとして取得する。
    protected DrawDataID[] clipIDList;
    internal ADrawData() {
    }

    // Drawableの描き順の最大値、最小値
    private static int totalMinOrder = DEFAULT_ORDER;
    private static int totalMaxOrder = DEFAULT_ORDER;


    #region ISerializableV2 members

    /// <summary>
    /// 外部から取得する。
    /// </summary>
    public virtual void readV2(BReader br) {

      this.drawDataID = (DrawDataID)br.readObject();
      this.targetBaseDataID = (BaseDataID)br.readObject();
      this.pivotManager = (PivotManager)br.readObject();
      this.averageDrawOrder = br.readInt();

      this.pivotDrawOrder = br.readArrayInt();
      this.pivotOpacity = br.readArrayFloat();
      // The clip reference exists only from format version 11; older streams leave clipIDList
      // null, which means no clipping.
      if (br.getFormatVersion() >= 11) {
        DrawDataID id = br.readObject() as DrawDataID;
        this.clipIDList = convertClipIDForV2_11(id);
      } else {
        this.clipIDList = null;
      }

      // Folds this drawable's pivot orders into the shared min/max range.
      setupDrawOrder(pivotDrawOrder);
    }

    private static DrawDataID[] convertClipIDForV2_11(DrawDataID clipID) {
      // A null or empty ID means no clipping. A single ID is wrapped as is; a comma list such as
      // "a,b" is split and each piece is looked up with DrawDataID.getID, giving two IDs.
      if (clipID == null || clipID.ToString().Length == 0) {
        return null;
      }
      if (clipID.ToString().IndexOf(",") < 0) {
        return new DrawDataID[] { clipID };
      }
      string[] strArray = clipID.ToString().Split(new char[] { ',' });
      DrawDataID[] l2dIDArray = new DrawDataID[strArray.Length];
      for (int i = 0; i < strArray.Length; i++) {
        l2dIDArray[i] = DrawDataID.getID(strArray[i]);
      }
      return l2dIDArray;
    }

    #endregion


    /// <summary>
    /// ※オーバーライドする場合は、super.setupInterpolate(mdc,_cdata);を先頭に呼ぶ。
    /// </summary>
    public virtual void setupInterpolate(ModelContext mdc, IDrawContext _cdata) {
      // Cleared first because interpolateInt reports parameter values outside the pivot range by
      // setting this flag; subclasses test it right after this call.
      _cdata.paramOutside[0] = false;
      _cdata.interpolatedDrawOrder = UtInterpolate.interpolateInt(mdc, pivotManager, _cdata.paramOutside, pivotDrawOrder);
      // When outside parameters are not allowed and the flag was raised, opacity keeps its
      // previous value, so callers must check paramOutside before using the results.
      if (!Live2D.L2D_OUTSIDE_PARAM_AVAILABLE && _cdata.paramOutside[0]) {
        return;
      }
      _cdata.interpolatedOpacity = UtInterpolate.interpolateFloat(mdc, pivotManager, _cdata.paramOutside, pivotOpacity);
    }

    // -- ドロワブルの値（インスタンスごとに変わる）取得/計算メソッド---

    /// <summary>
    /// 描画オブジェクトのDrawData ID
    /// </summary>
    public DrawDataID getDrawDataID() {
      return this.drawDataID;
    }

    public void setDrawDataID(DrawDataID id) {
      this.drawDataID = id;
    }


    /// <summary>
    /// パーツごとの不透明度
    /// </summary>
    public float getOpacity(ModelContext mdc, IDrawContext cdata) {
      // Ignores mdc and returns the value cached by the last setupInterpolate.
      return cdata.interpolatedOpacity;
    }

    /// <summary>
    /// 描画順序
    /// </summary>
    public int getDrawOrder(ModelContext mdc, IDrawContext cdata) {
      return cdata.interpolatedDrawOrder;
    }

    /// <summary>
    /// このドロワブルのクリッピング対象のドロワブルIDのリスト。
    /// </summary>
    public DrawDataID[] getClipIDList() {
      return this.clipIDList;
    }

    public static void setupDrawOrder(int[] orders) {
      // Example: starting from 500/500, orders {300, 700} leave min 300 and max 700.
      for (int i = orders.Length - 1; i >= 0; --i) {
        int od = orders[i];
        if (od < totalMinOrder) {
          totalMinOrder = od;
        } else if (od > totalMaxOrder) {
          totalMaxOrder = od;
        }
      }
    }

    /// <summary>
    /// Deformerなどがもつ基底データ
    /// </summary>
    public BaseDataID getTargetBaseDataID() {
      return this.targetBaseDataID;
    }

    /// <summary>
    /// Deformerなどがもつ基底データ
    /// </summary>
    public void setTargetBaseDataID(BaseDataID id) {
      this.targetBaseDataID = id;
    }

    /// <summary>
    /// 変形情報があるかどうかの判定
    /// </summary>
    public bool needTransform() {
      // False both when no deformer is set and when the target is the value returned by
      // DST_BASE_ID(); DDTexture allocates transformed buffers only when this is true.
      return (targetBaseDataID != null && !(targetBaseDataID == BaseDataID.DST_BASE_ID()));
    }

    /// <summary>
    /// 現在の最小の描画順の値を返す
    /// </summary>
    public static int getTotalMinOrder() {
      return totalMinOrder;
    }

    /// <summary>
    /// 現在の最大の描画順の値を返す
    /// </summary>
    public static int getTotalMaxOrder() {
      return totalMaxOrder;
    }

    public void setDrawOrder(int [] orders) {
      for (int i = orders.Length - 1; i >= 0; --i) {
        int od = orders[i];
        if (od < totalMinOrder) {
          totalMinOrder = od;
        } else if (od > totalMaxOrder) {
          totalMaxOrder = od;
        }
      }
    }

    /// <summary>
    /// 変形情報を更新する
    /// </summary>
    public virtual void setupTransform(ModelContext mdc) {
    }

    public virtual void setupTransform(ModelContext mdc, IDrawContext cdata) {
    }

    public override string ToString() {
      string str = string.Format("Drawable id:{0}", this.drawDataID.ToString());
      if (this.targetBaseDataID != null) {
        str += " parentDeformer:" + this.targetBaseDataID.ToString();
      }
      if (this.clipIDList != null) {
        str += " clip:" + string.Join<DrawDataID>(",", this.clipIDList);
      }
      return str;
    }
  }
}

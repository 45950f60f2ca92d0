/*
 * Draws a textured mesh: readV2 loads the texture number, vertex count, triangle indices, pivot
 * vertex tables, UVs and option bits on top of the shared drawable data. init creates a
 * DDTextureContext whose interpolated vertex buffer, and its transformed buffer when a deformer
 * applies, are sized numPts*2. Each frame, setupInterpolate fills interpolatedPoints from the
 * pivot tables, setupTransform runs them through the target deformer into transformedPoints, and
 * draw sends the preferred buffers to DrawParam. preDraw wraps draw with the drawing of clip
 * targets for alpha clipping, and setTextureMap, calcUvmap and resetTextureMap remap UVs onto
 * another texture.
 */
namespace live2d {

  using System.Collections.Generic;

  /// <summary>
  /// テクスチャID, UVマップ, ポリゴン配列、クリッピングなどから構成される
  /// </summary>
  internal class DDTexture : ADrawData {

    private static int INSTANCE_COUNT = 0;

    /// <summary>
    /// Static scratch flag passed to interpolatePoints; its result is not read afterwards, so
    /// paramOutside from the base call decides whether the points are used.
    /// </summary>
    private static bool[] tmp_ba_1 = new bool[1];

    public class DDTextureContext : IDrawContext {
      internal float[] interpolatedPoints;
      internal float[] transformedPoints;
      
      internal float[] transformedUvmap ;

      /// <summary>
      /// Deformer index cached per context after the first lookup in setupTransform.
      /// </summary>
      internal int tmpBaseDataIndex = ADrawData.BASE_INDEX_NOT_INIT;

      internal DDTextureContext(IDrawData src)
        : base(src) {

      }


      /// <summary>
      /// Transformed points win when allocated, which init does only for drawables with a deformer.
      /// </summary>
      internal float[] getTransformedPoints() {
        if (transformedPoints == null) {
          return interpolatedPoints;
        }
        return transformedPoints;
      }
    }


    // モデル読み込み時に設定される値
    // ・(デフォルト設定値)
    private int numPts;
    private int numPolygons;
    private int optionFlag;
    private Dictionary<string, object> optionData;
    private ushort[] indexArray;
    private List<float[]> pivotPoints;
    private float[] uvmap;
    /// <summary>
    /// Stays normal unless readV2 finds composition bits in optionFlag.
    /// </summary>
    private int colorCompositionType = COLOR_COMPOSITION_NORMAL;
    /// <summary>
    /// -1 until readV2 runs; draw clamps negative numbers to texture 0.
    /// </summary>
    private int textureNo = -1;
    private UvmapInfo uvmapInfo = new UvmapInfo();
    private bool culling = true;
    private int colorGroupNo = -1;


    /// <summary>
    /// Bits 1 to 4 of optionFlag; readV2 shifts the masked value right by one to get the
    /// composition type.
    /// </summary>
    internal const int MASK_COLOR_COMPOSITION = 30; // (1<<1|1<<2|1<<3|1<<4);
    internal const int COLOR_COMPOSITION_NORMAL = 0;
    internal const int COLOR_COMPOSITION_SCREEN = 1;
    internal const int COLOR_COMPOSITION_MULTIPLY = 2;


    internal DDTexture()
      : base() {
      INSTANCE_COUNT++;
    }

    public void setTextureNo(int no) {
      this.textureNo = no;
    }

    public int getTextureNo() {
      return this.textureNo;
    }

    public float[] getUvMap() {
      return this.uvmap;
    }

    public int getOptionFlag() {
      return this.optionFlag;
    }

    public int getNumPoints() {
      return this.numPts;
    }

    public override int getType() {
      return TYPE_DD_TEXTURE;
    }

    public override void setZ_TestImpl(ModelContext mdc, IDrawContext _cdata, float z) {
      DDTextureContext cdata = (DDTextureContext)_cdata;
      float[] points = cdata.transformedPoints != null ? cdata.transformedPoints : cdata.interpolatedPoints;
      
      int vType = 0x01;

      switch(vType) {
        case 0x2:
          break;
        default:
          throw new System.Exception("未実装 _");
      }

      for (int i = numPts - 1; i >= 0; --i) {
        int p = i*2;
        points[p+4] = z;
      }
    }


    /// <summary>
    /// モデルオブジェクトを変更せずにドロワブル情報を初期化する
    /// </summary>
    internal void initDirect() {
      this.pivotManager = new PivotManager();
      this.pivotManager.initDirect();
    }

    // ---------- ISerializable members ----------
    override public void readV2(BReader br) {
      //------ PivotDrawable ------
      base.readV2(br);

      // Texture
      this.textureNo = br.readInt();
      // Vertex
      this.numPts = br.readInt();
      // Polygon
      this.numPolygons = br.readInt();
      // Index
      int[] polygonIndexList = (int[])br.readObject();
      // Requires at least numPolygons*3 entries, and entries beyond that are ignored. Example:
      // numPolygons 2 needs 6 indices, and a 7-entry list copies only the first 6.
      if (polygonIndexList == null || numPolygons < 0 || numPolygons > polygonIndexList.Length / 3) {
        throw new System.Exception("Invalid polygon count");
      }
      this.indexArray = new ushort[numPolygons * 3];
      for (int i = numPolygons * 3 - 1; i >= 0; --i) {
        int index = polygonIndexList[i];
        // Each index must name an existing vertex and fit in a ushort, since indexArray stores
        // 16-bit indices.
        if (index < 0 || index >= numPts || index > ushort.MaxValue) {
          throw new System.Exception("Invalid polygon index");
        }
        this.indexArray[i] = (ushort)index;
      }

      // One float[] per pivot; interpolatePoints blends them into interpolatedPoints.
      List<object> pivotPointList = br.readObject() as List<object>;
      this.pivotPoints = new List<float[]>(pivotPointList.Count);
      for (int i = 0; i < pivotPointList.Count; i++) {
        this.pivotPoints.Add((float[])pivotPointList[i]);
      }

      this.uvmap = (float[])br.readObject();

      // Option bits exist only from format version 8; older streams keep normal composition,
      // culling on and no color group.
      if (br.getFormatVersion() >= 8) {
        this.optionFlag = br.readInt();
        if (this.optionFlag != 0) {
          // Bit 0: an extra int follows in the stream holding the color group, which is kept both
          // in the field and in optionData.
          if ((this.optionFlag & 1) != 0) {
            int colorGroupNo = br.readInt();
            if (this.optionData == null) {
              this.optionData = new Dictionary<string, object>();
            }
            this.colorGroupNo = colorGroupNo;
            this.optionData.Add("BK_OPTION_COLOR", colorGroupNo);
          }

          if ((this.optionFlag & MASK_COLOR_COMPOSITION) != 0) {
            // Example: optionFlag 4 gives (4 & 30) >> 1 = 2, multiply; optionFlag 2 gives 1,
            // screen.
            this.colorCompositionType = (this.optionFlag & MASK_COLOR_COMPOSITION) >> 1;
          } else {
            this.colorCompositionType = COLOR_COMPOSITION_NORMAL;
          }

          // カリングの設定
          if ((this.optionFlag & 32) != 0) {
            this.culling = false;
          }
        }
      } else {
        this.optionFlag = 0;
      }
    }

    public override IDrawContext init(ModelContext mdc) {
      DDTextureContext cdata = new DDTextureContext(this);
      // Two floats (x, y) per vertex.
      int pointCount = this.numPts * 2;

      bool isNeedTransform = this.needTransform();

      // -- 補間済み描画データ
      if (cdata.interpolatedPoints != null) {
        cdata.interpolatedPoints = null;
      }
      cdata.interpolatedPoints = new float[pointCount];

      // -- 座標変換済み描画データ
      if (cdata.transformedPoints != null) {
        cdata.transformedPoints = null;
      }
      // Without a deformer, transformedPoints stays null and later code falls back to
      // interpolatedPoints.
      cdata.transformedPoints = isNeedTransform ? new float[pointCount] : null;

      updateBuffer(cdata);
      // Fills transformedUvmap from uvmap using the current uvmapInfo, which is the identity
      // mapping (offset 0, scale 1) unless setTextureMap ran before.
      calcUvmap(cdata);

      return cdata;
    }


    public void updateBuffer(DDTextureContext cdata) {
      bool isNeedTransform = this.needTransform();

      int vType = 0x01;
      switch (vType) {
        case 0x01:
          break;
        case 0x02:
          for (int i = numPts - 1; i >= 0; --i) {
            int i2 = i << 1;
            int pi = i * 2;
            float uvX = this.uvmap[i2];
            float uvY = this.uvmap[i2 + 1];
            cdata.interpolatedPoints[pi] = uvX;
            cdata.interpolatedPoints[pi + 1] = uvY;
            cdata.interpolatedPoints[pi + 4] = 0;
            if (isNeedTransform) {
              cdata.transformedPoints[pi] = uvX;
              cdata.transformedPoints[pi + 1] = uvY;
              cdata.transformedPoints[pi + 4] = 0;
            }
          }
          break;

      default:
        break;
      }
    }

    public override void setupInterpolate(ModelContext mdc, IDrawContext _cdata) {
      DDTextureContext cdata = (DDTextureContext)_cdata;

      // Skips the whole update, leaving the previous frame's values, when no parameter used by the
      // pivots changed.
      if (!this.pivotManager.checkParamUpdated(mdc)) {
        return;
      }

      base.setupInterpolate(mdc, cdata);

      // Outside the pivot range the vertex buffer is left as it was.
      if (cdata.paramOutside[0]) {
        return;
      }

      tmp_ba_1[0] = false;
      // Writes numPts points with stride 2 from offset 0 into interpolatedPoints.
      UtInterpolate.interpolatePoints(mdc, this.pivotManager, tmp_ba_1, this.numPts, this.pivotPoints, cdata.interpolatedPoints, 0, 2);
    }

    public override void setupTransform(ModelContext mdc, IDrawContext _cdata) {
      try {

        bool outsideParam = false;
        // When the parameters fell outside the pivot range, no transform is done and
        // transformedPoints keeps its previous contents.
        if (_cdata.paramOutside[0]) {
          outsideParam = true;
        }

        DDTextureContext cdata = (DDTextureContext)_cdata;

        if (outsideParam == false) {
          base.setupTransform(mdc);

          if (this.needTransform()) {

            BaseDataID targetBaseID = this.getTargetBaseDataID();
            // The index lookup runs once per context, and the result is cached even when it is
            // negative.
            if (cdata.tmpBaseDataIndex == ADrawData.BASE_INDEX_NOT_INIT) {
              cdata.tmpBaseDataIndex = mdc.getBaseDataIndex(targetBaseID);
            }

            if (cdata.tmpBaseDataIndex < 0) {
              UtDebug.error("Invalid deformer:: {0}", targetBaseID.ToString());
            } else {
              IBaseData baseData = mdc.getBaseData(cdata.tmpBaseDataIndex);

              IBaseContext baseCdata = mdc.getBaseContext(cdata.tmpBaseDataIndex);

              // When the deformer is itself outside its parameter range, the mesh is marked
              // unavailable, so isAvailable returns false.
              if (baseData != null && !baseCdata.isOutsideParam()) {
                baseData.transformPoints(mdc, baseCdata, cdata.interpolatedPoints, cdata.transformedPoints, this.numPts, 0, 2);
                cdata.available = true;
              } else {
                cdata.available = false;
              }
              // The deformer's accumulated opacity is picked up even when the transform was
              // skipped, and draw multiplies it into alpha.
              cdata.baseOpacity = baseCdata.getTotalOpacity();
            }
          }
        }
      } catch (Live2DException e) {
        // Live2D exceptions pass through; any other exception is wrapped with this drawable's ID
        // and a location tag.
        throw e;
      } catch (System.Exception e) {
        throw new Live2DException(e, this.getDrawDataID().ToString(), "DDTexture/catch@setupTransform");
      }
    }

    public override void draw(DrawParam dp, ModelContext mdc, IDrawContext _cdata) {
      // Nothing is drawn for parameters outside the pivot range.
      if (_cdata.paramOutside[0]) {
        return;
      }

      DDTextureContext cdata = _cdata as DDTextureContext;

      int textureNo = this.textureNo;
      // A remapped texture from setTextureMap replaces the mesh's own texture while uvmapInfo is
      // enabled.
      if (this.uvmapInfo.enabled && this.uvmapInfo.convertedTextureNo >= 0) {
        textureNo = this.uvmapInfo.convertedTextureNo;
      }
      if (textureNo < 0) {
        // ここには来ないはず
        textureNo = 0;
      } // テクスチャ番号の範囲内への補正

      // Example: opacity 0.8, partsOpacity 0.5 and baseOpacity 1 give alpha 0.4.
      float alpha = this.getOpacity(mdc, cdata) * _cdata.partsOpacity * _cdata.baseOpacity;
      float[] points = (cdata.transformedPoints != null) ? cdata.transformedPoints : cdata.interpolatedPoints;
      // calcUvmap fills transformedUvmap during init, so whenever it is present it is used instead
      // of the original UVs.
      float[] uvmap = (cdata.transformedUvmap != null) ? cdata.transformedUvmap : this.uvmap;

      if (DrawParam.CLIP_METHOD == DrawParam.ClippingMethod.BufferPre) {
        ((DrawParam_UnityBase)dp).setClipBufPre_clipContextForDraw(_cdata.clipBufPre_clipContext);
      }

      dp.setCurrentDDID(this.drawDataID);
      dp.setCulling(this.culling);

      dp.setColorGroupNo(this.colorGroupNo);

      // The index count is numPolygons * 3, one triangle per three entries of indexArray.
      dp.drawTexture(textureNo, this.numPolygons * 3, indexArray, points, uvmap, alpha, this.colorCompositionType);
    }

    public object getOptionData(string key) {
      if (this.optionData == null) {
        return null;
      }
      // A key not present in optionData throws KeyNotFoundException from the dictionary indexer.
      return this.optionData[key];
    }

    public ushort[] getIndexArray() {
      return indexArray;
    }


    public override string ToString() {
      string str = string.Format("Mesh ID:{0} Deformer:{1} Texture:{2} Polygon:{3}", this.drawDataID.ToString(), this.targetBaseDataID.ToString(), this.textureNo, this.numPolygons);
      if (colorCompositionType != COLOR_COMPOSITION_NORMAL) {
        if (colorCompositionType == COLOR_COMPOSITION_MULTIPLY) {
          str += " Color:Multiply";
        } else if (colorCompositionType == COLOR_COMPOSITION_SCREEN) {
          str += " Color:Screen";
        }
      }
      if (this.optionData != null) {
        if (this.optionData.ContainsKey("MASK_CULLING")) {
          str += " Culling:" + this.optionData["MASK_CULLING"];
        }
      }
      if (this.colorGroupNo != -1) {
        str += string.Format("Color group: {0}", this.colorGroupNo);
      }
      if (this.clipIDList != null) {
        str += " Clipping:" + this.clipIDList.ToString();
      }
      return str;
    }

    public override void preDraw(DrawParam dp, ModelContext mdc, IDrawContext _cdata) {
      // Only the alpha clipping method draws clip passes here; other methods return without
      // touching clippingProcess.
      if (DrawParam.CLIP_METHOD != DrawParam.ClippingMethod.Alpha) {
        return;
      }

      // With no clip IDs, clippingProcess is set to 0 and nothing is drawn at this stage.
      if (this.clipIDList == null) {
        dp.clippingProcess = 0;
        return;
      }

      // Sequence: draw self with process 4, then each clip target with 1, then self again with 2,
      // and finally leave 3 set for the draws that follow.
      dp.clippingProcess = 4;
      this.draw(dp, mdc, _cdata);
      dp.clippingProcess = 1;

      for (int i = 0; i < this.clipIDList.Length; ++i) {
        int ddindex = mdc.getDrawDataIndex(this.clipIDList[i]);
        // If any clip target ID is not in the model, the pass stops with clippingProcess 0, after
        // the targets before it have already been drawn.
        if (ddindex < 0) {
          dp.clippingProcess = 0;
          return;
        }
        IDrawData drawData = mdc.getDrawData(ddindex);
        IDrawContext drawDataContext = mdc.getDrawContext(ddindex);
        drawData.draw(dp, mdc, drawDataContext);
      }

      dp.clippingProcess = 2;
      this.draw(dp, mdc, _cdata);
      dp.clippingProcess = 3;
    }

    #region テクスチャ差し替え


    /// <summary>
    /// テクスチャ置き換え用、新規テクスチャに変換して描く用
    ///
    /// 次のドロワブルの描画をするときに差し替えたテクスチャへ描く
    /// </summary>
    internal void setTextureMap(IDrawContext _cdata, int dstIndex, float scaleX, float scaleY, float offsetX,
      float offsetY, bool transposition) {
      // Returns without recording anything when the context is not a DDTextureContext; otherwise
      // it only stores the mapping on the drawable, and calcUvmap must run afterwards to apply it.
      DDTextureContext cdata = _cdata as DDTextureContext;
      if (cdata == null) {
        return;
      }

      // 計算が必要なのでuvmapInfoに記録する
      uvmapInfo.enabled = true;
      uvmapInfo.convertedTextureNo = dstIndex;
      uvmapInfo.offsetX = offsetX;
      uvmapInfo.offsetY = offsetY;
      uvmapInfo.scaleX = scaleX;
      uvmapInfo.scaleY = scaleY;
      uvmapInfo.transposition = transposition;
    }

    /// <summary>
    /// テクスチャ置き換え用、新規テクスチャに変換して描く用。
    ///
    /// ドロワブルで保持しているuv差し替え情報をリセットする。
    ///
    /// 次ドロワブルのUV情報に影響を与えないためにリセットする必要がある。
    /// </summary>
    internal void resetTextureMap(IDrawContext _cdata) {
      DDTextureContext cdata = _cdata as DDTextureContext;
      if (cdata == null) {
        return;
      }
      // Dropping transformedUvmap makes draw fall back to the original uvmap; calcUvmap
      // reallocates it on its next call.
      uvmapInfo.enabled = false;
      cdata.transformedUvmap = null;
    }

    /// <summary>
    /// テクスチャ置き換え用、新規テクスチャに変換して描く用。
    ///
    /// ドロワブルで保持しているuv差し替え情報をリセットする。
    ///
    /// 次ドロワブルのUV情報に影響を与えないためにリセットする必要がある。
    /// </summary>
    internal void resetTextureMap() {
      // Leaves any transformedUvmap in place, so draw keeps using the last computed UVs while
      // going back to the original texture number.
      uvmapInfo.enabled = false;
    }

    /// <summary>
    /// UVデータを計算し、drawDataContextとして保持する。
    /// </summary>
    internal void calcUvmap(IDrawContext _cdata) {
      if (uvmapInfo == null) {
        return;
      }

      DDTextureContext cdata = _cdata as DDTextureContext;
      if (cdata == null) {
        return;
      }

      if (cdata.transformedUvmap == null) {
        // Allocated once per context at the size of the UV array and reused on later calls.
        cdata.transformedUvmap = new float[uvmap.Length];
      }

      float[] result = cdata.transformedUvmap;
      int count = uvmap.Length / 2;
      int i = 0;

      float offsetX = uvmapInfo.offsetX;
      float offsetY = uvmapInfo.offsetY;
      float scaleX = uvmapInfo.scaleX;
      float scaleY = uvmapInfo.scaleY;
      bool transposition = uvmapInfo.transposition;

      for (int j = 0; j < count; ++j) {
        i = j << 1;
        // Example: offsets 0.5/0, scales 0.5/0.5 and uv (0.2, 0.8) give u 0.6 and v 0.4; with
        // transposition the stored pair is (0.4, 0.6).
        float u = offsetX + uvmap[i] * scaleX;
        float v = offsetY + uvmap[i + 1] * scaleY;

        if (transposition) {
          //転置 U <-> V
          result[i] = v;
          result[i + 1] = u;
        } else {
          result[i] = u;
          result[i + 1] = v;
        }
      }
    }

    internal class UvmapInfo {
      public bool enabled = false;
      public float offsetX = 0;
      public float offsetY = 0;
      public bool transposition = false;

      /// <summary>
      /// -1 means no replacement texture, and draw then keeps textureNo.
      /// </summary>
      public int convertedTextureNo = -1;
      public float scaleX = 1f;
      public float scaleY = 1f;
    }
    #endregion
  }
}

/*
 * Maps points through a deformable grid of (col + 1) * (row + 1) control points. readV2 loads the
 * grid size, a pivot manager and one point array per pivot. init sizes a per-model context, and
 * setupInterpolate blends the pivot arrays into interpolatedPoints. setupTransform then reads
 * those points and, when a parent is needed, maps them through the parent into transformedPoints,
 * so it has to run after setupInterpolate. transformPoints maps normalized source coordinates onto
 * whichever array is current, using cell triangles inside the grid and an extrapolated frame
 * outside it.
 */
using System;
using System.Collections.Generic;

namespace live2d {
  /// <summary>
  /// Grid data with point (c, r) stored at index 2 * (c + r * (col + 1)), row after row, in every
  /// point array.
  /// </summary>
  class BDBoxGrid: IBaseData {
    private int col, row;
    private PivotManager pivotManager;
    private List<float[]> pivotPoints;

    /// <summary>
    /// Static one-element flag passed to UtInterpolate as an out value and shared by every
    /// instance, so it is cleared before each use and read straight after.
    /// </summary>
    static private bool[] tmp_ba_1 = new bool[1];


    // V1だけで使うメソッド

    internal BDBoxGrid()
      : base() {
    }


    /// <summary>
    /// Sets only a fresh PivotManager; col, row and pivotPoints keep their defaults of zero, zero
    /// and null.
    /// </summary>
    internal void initDirect() {
      pivotManager = new PivotManager();
      pivotManager.initDirect();
    }

    /// <summary>
    /// Reads follow stream order: base fields, row before col, the pivot manager, the pivot point
    /// list, then opacity; reordering misaligns every later read.
    /// </summary>
    public override void readV2(BReader br) {
      base.readV2(br);
      row = br.readInt();
      col = br.readInt();

      pivotManager = (PivotManager)br.readObject();

      // A null list fails at Count, and an entry that is not a float[] throws InvalidCastException
      // on the cast.
      List<Object> vPivotPoints= br.readObject() as List<Object>;
      pivotPoints = new List<float[]>(vPivotPoints.Count);
      for(int i = 0; i < vPivotPoints.Count; i++) {
          pivotPoints.Add((float[])vPivotPoints[i]);
      }

      readV2_opacity(br);
    }

    /// <summary>
    /// With col = 2 and row = 3 there are 12 points, so interpolatedPoints gets 24 floats.
    /// transformedPoints gets the same size only when needTransform() is true and stays null
    /// otherwise, which is how transformPoints later chooses its source.
    /// </summary>
    public override IBaseContext init(ModelContext mdc) {
      BDBoxGridContext _data = new BDBoxGridContext(this);

      int numPts = (col + 1) * (row + 1);

      if(_data.interpolatedPoints!=null){
          _data.interpolatedPoints = null;
      }
      _data.interpolatedPoints = new float[numPts * 2];

      if(_data.transformedPoints!=null){
          _data.transformedPoints = null;
      }

      if(needTransform()) {
        _data.transformedPoints = new float[numPts * 2];
      } else {
        _data.transformedPoints = null;
      }



      return _data;
    }

    /// <summary>
    /// When the pivot manager reports no parameter change, the previous frame's interpolatedPoints
    /// are kept unchanged.
    /// </summary>
    public override void setupInterpolate(ModelContext mdc, IBaseContext _data) {
      BDBoxGridContext data = (BDBoxGridContext)_data;

      if(!pivotManager.checkParamUpdated(mdc)) {
        return;
      }

      int numPts = getNumPts();

      // Whatever interpolatePoints leaves in the flag goes to setOutsideParam and is then passed
      // on to interpolateOpacity.
      tmp_ba_1[0] = false;
      UtInterpolate.interpolatePoints(mdc, pivotManager, tmp_ba_1, numPts, pivotPoints, data.interpolatedPoints, 0, 2);


      _data.setOutsideParam(tmp_ba_1[0]);

      this.interpolateOpacity(mdc, pivotManager, _data, tmp_ba_1);
    }

    /// <summary>
    /// The context is marked available first, then marked unavailable if the parent cannot be found
    /// or is itself unavailable.
    /// </summary>
    public override void setupTransform(ModelContext mdc, IBaseContext _data) {
      BDBoxGridContext data = (BDBoxGridContext)_data;

      data.setAvailable(true);

      // Without a parent transform, opacity is just the interpolated value and total scale is left
      // untouched.
      if(needTransform()==false) {
        data.setTotalOpacity(data.getInterpolatedOpacity());
        return;
      }


      // BaseDataの取得
      BaseDataID targetBaseDataID = getTargetBaseDataID();
      // The parent index is looked up once and cached in the context for later frames.
      if(data.tmpBaseDataIndex == ADrawData.BASE_INDEX_NOT_INIT) {
        data.tmpBaseDataIndex = mdc.getBaseDataIndex(targetBaseDataID);
      }
      if(data.tmpBaseDataIndex < 0) {
        // 見つけられんかったわー
        data.setAvailable(false);
        return;
      }
      IBaseData tmpBaseData = mdc.getBaseData(data.tmpBaseDataIndex);
      IBaseContext tmpBaseContext = mdc.getBaseContext(data.tmpBaseDataIndex);

      if(tmpBaseData != null && tmpBaseContext.isAvailable()) {
        // 親のスケールを伝える
        float scaleValue = tmpBaseContext.getTotalScale();
        data.setTotalScale_notForClient(scaleValue);

        // 不透明度を計算して、掛け合わせたのち、現在の計算値（anotherTransform.interpolatedPoints）に与える。
        float opacityValue = tmpBaseContext.getTotalOpacity();
        // Opacity multiplies down the chain: a parent at 0.5 and this grid at 0.8 give 0.4.
        data.setTotalOpacity( opacityValue * data.getInterpolatedOpacity() );


        // The parent maps this grid's own control points into transformedPoints, which places the
        // grid in the parent's space.
        tmpBaseData.transformPoints(
        mdc, tmpBaseContext, data.interpolatedPoints,
        data.transformedPoints, getNumPts(), 0, 2);
        data.setAvailable(true);

      } else {
        data.setAvailable(false);
      }
    }

    public override void transformPoints(ModelContext mdc, IBaseContext _data, float[] src, float[] dst, int numPoint, int pt_offset, int pt_step) {
      BDBoxGridContext data = (BDBoxGridContext)_data;

      float[] pts = (data.transformedPoints != null) ? data.transformedPoints : data.interpolatedPoints;

      transformPoints_sdk2(src, dst, numPoint, pt_offset, pt_step, pts, col, row);
    }

    /// <summary>
    /// Maps each pair (sx, sy), where 0..1 spans the grid, to output coordinates. Inside the grid
    /// it interpolates within one of the cell's two triangles. Outside, an affine frame fitted to
    /// the four grid corners is blended with the grid border across a band two units wide, and the
    /// frame is applied alone beyond that band. The loop runs while ii &lt; numPoint * src_step.
    /// </summary>
    static public void transformPoints_sdk2(float[] src, float[] dst, int numPoint, int src_offset, int src_step, float[] pt, int _col, int _row) {
      // 入力と出力の個数は変わらない・・・というか出力に個数は無い
      int numPt2 = numPoint * src_step;
      int t, i;
      float u, v;

      float m0_x = 0;
      float m0_y = 0;
      float vx_x = 0;
      float vx_y = 0;
      float vy_x = 0;
      float vy_y = 0;

      bool outerFrameReady = false;

      for(int ii = src_offset; ii < numPt2; ii += src_step) {
        // p = (u, v)が格子目(i,j)のセルの中にあるかどうかを調査
        // u, v
        float cu, cv;
        float sx = src[ii];
        float sy = src[ii + 1];

        // Example: col = 2, row = 2 and (sx, sy) = (0.6, 0.3) give cu = 1.2 and cv = 0.6.
        cu = sx * _col;
        cv = sy * _row;

        // At sx = 1 or sy = 1, cu reaches col or cv reaches row and fails this strict test; the
        // outside branches then place the point on the grid border.
        if(cu >= 0 && cv >= 0 && cu < _col && cv < _row) {
          // 格子目の中
          u = cu - (int)cu;
          v = cv - (int)cv;
          // For the example, cell (1, 0) gives i = 2, u ≈ 0.2 and v ≈ 0.6.
          i = 2 * ((int)cu + (int)cv * (_col + 1));
          // Here u + v ≈ 0.8 < 1, so x = 0.2 * pt[2] + 0.2 * pt[4] + 0.6 * pt[8], using the
          // corner, its next column and its next row. The other triangle gives the opposite corner
          // a weight of u + v - 1.
          if(u + v < 1) {
            // sx, sy, の入っているセル左下の三角形
            dst[ii] = pt[i] * (1 - u - v) + pt[i + 2] * u + pt[i + 2 * (_col + 1)] * v;
            dst[ii + 1] = pt[i + 1] * (1 - u - v) + pt[i + 3] * u + pt[i + 2 * (_col + 1) + 1] * v;
          } else {
            // sx, sy, の入っているセル右上の三角形
            dst[ii] = pt[i + 2 * (_col + 1) + 2] * (u - 1 + v) + pt[i + 2 * (_col + 1)] * (1 - u) + pt[i + 2] * (1 - v);
            dst[ii + 1] = pt[i + 2 * (_col + 1) + 3] * (u - 1 + v) + pt[i + 2 * (_col + 1) + 1] * (1 - u) + pt[i + 3] * (1 - v);
          }
        } else {
          // 格子目の外
          if(outerFrameReady == false) {
            // The frame is built once per call, when the first outside point appears.
            outerFrameReady = true;

            int ti = _col + 1;
            // m0 starts as the mean of corner points (0,0), (col,0), (0,row) and (col,row).
            m0_x = 0.25f * (pt[0] + pt[_col * 2] + pt[((_row * ti) * 2)] + pt[(_col + _row * ti) * 2]);
            m0_y = 0.25f * (pt[1] + pt[(_col * 2) + 1] + pt[(_row * ti) * 2 + 1] + pt[(_col + _row * ti) * 2 + 1]);

            float vx_x2 = pt[(_col + _row * ti) * 2] - pt[0];
            float vx_y2 = pt[(_col + _row * ti) * 2 + 1] - pt[1];

            float vy_x2 = pt[(_col) * 2] - pt[(_row * ti) * 2];
            float vy_y2 = pt[(_col) * 2 + 1] - pt[(_row * ti) * 2 + 1];


            // For a grid that is an exact parallelogram with corner A, (col,0) = A + X and (0,row)
            // = A + Y, the diagonals are vx2 = X + Y and vy2 = X - Y, which gives vx = X and vy =
            // Y.
            vx_x = (vx_x2 + vy_x2) * 0.5f;
            vx_y = (vx_y2 + vy_y2) * 0.5f;
            vy_x = (vx_x2 - vy_x2) * 0.5f;
            vy_y = (vx_y2 - vy_y2) * 0.5f;

            // This moves m0 from the centre to corner (0,0), so m0 + sx * vx + sy * vy reproduces
            // the corners at sx, sy of 0 and 1.
            m0_x = m0_x - 0.5f * (vx_x + vy_x);
            m0_y = m0_y - 0.5f * (vx_y + vy_y);
          }

          // Inside this band the result reaches the pure frame at a distance of 2 from the unit
          // square, so it joins the far-field branch without a jump.
          if(-2 < sx && sx < 3 && -2 < sy && sy < 3) {
            if(sx <= 0) {
              // Corner block: p0 is grid corner (0,0) and the rest are frame points at (-2,0),
              // (0,-2) and (-2,-2). u2 and v2 rescale the block to 0..1 before the triangle split.
              // The other three corners follow the same pattern.
              if(sy <= 0) {
                // 左上の頂点
                float p0x = pt[0];
                float p0y = pt[1];
                float p1x = m0_x - 2 * vx_x;
                float p1y = m0_y - 2 * vx_y;
                float p2x = m0_x - 2 * vy_x;
                float p2y = m0_y - 2 * vy_y;
                float p3x = m0_x - 2 * vx_x - 2 * vy_x;
                float p3y = m0_y - 2 * vx_y - 2 * vy_y;
                float u2 = 0.5f * (sx - (-2));
                float v2 = 0.5f * (sy - (-2));
                // dstは補正後の値
                if(u2 + v2 <= 1) {
                  dst[ii] = p3x + (p2x - p3x) * u2 + (p1x - p3x) * v2;
                  dst[ii + 1] = p3y + (p2y - p3y) * u2 + (p1y - p3y) * v2;
                } else {
                  dst[ii] = p0x + (p1x - p0x) * (1 - u2) + (p2x - p0x) * (1 - v2);
                  dst[ii + 1] = p0y + (p1y - p0y) * (1 - u2) + (p2y - p0y) * (1 - v2);
                }
              } else if(sy >= 1) {
                // 左下の頂点
                float p0x = pt[_row * (_col + 1) * 2];
                float p0y = pt[_row * (_col + 1) * 2 + 1];
                float p1x = m0_x - 2 * vx_x + 1 * vy_x;
                float p1y = m0_y - 2 * vx_y + 1 * vy_y;
                float p2x = m0_x + 3 * vy_x;
                float p2y = m0_y + 3 * vy_y;
                float p3x = m0_x - 2 * vx_x + 3 * vy_x;
                float p3y = m0_y - 2 * vx_y + 3 * vy_y;
                float u2 = 0.5f * (sx - (-2));
                float v2 = 0.5f * (sy - (1));
                // dstは補正後の値
                if(u2 + v2 <= 1) {
                  dst[ii] = p1x + (p0x - p1x) * u2 + (p3x - p1x) * v2;
                  dst[ii + 1] = p1y + (p0y - p1y) * u2 + (p3y - p1y) * v2;
                } else {
                  dst[ii] = p2x + (p3x - p2x) * (1 - u2) + (p0x - p2x) * (1 - v2);
                  dst[ii + 1] = p2y + (p3y - p2y) * (1 - u2) + (p0y - p2y) * (1 - v2);
                }
              } else {
                // 左の辺
                t = (int)cv;
                if(t == _row) t = _row - 1;
                u = 0.5f * (sx - (-2));
                v = cv - t;
                float t_over_r = (float)(t) / _row;
                float t_1_over_r = (float)(t + 1) / _row;
                float p0x = pt[(t) * (_col + 1) * (2)];
                float p0y = pt[(t) * (_col + 1) * (2) + 1];
                float p1x = pt[(t + 1) * (_col + 1) * (2)];
                float p1y = pt[(t + 1) * (_col + 1) * (2) + 1];
                float p2x = m0_x - 2 * vx_x + t_over_r * vy_x;
                float p2y = m0_y - 2 * vx_y + t_over_r * vy_y;
                float p3x = m0_x - 2 * vx_x + t_1_over_r * vy_x;
                float p3y = m0_y - 2 * vx_y + t_1_over_r * vy_y;
                // dstは補正後の値
                if(u + v <= 1) {
                  dst[ii] = p2x + (p0x - p2x) * u + (p3x - p2x) * v;
                  dst[ii + 1] = p2y + (p0y - p2y) * u + (p3y - p2y) * v;
                } else {
                  dst[ii] = p1x + (p3x - p1x) * (1 - u) + (p0x - p1x) * (1 - v);
                  dst[ii + 1] = p1y + (p3y - p1y) * (1 - u) + (p0y - p1y) * (1 - v);
                }
              }
            } else if(1 <= sx) {
              if(sy <= 0) {
                // 右上の頂点
                float p0x = pt[_col * 2];
                float p0y = pt[_col * 2 + 1];
                float p1x = m0_x + 3 * vx_x;
                float p1y = m0_y + 3 * vx_y;
                float p2x = m0_x + 1 * vx_x - 2 * vy_x;
                float p2y = m0_y + 1 * vx_y - 2 * vy_y;
                float p3x = m0_x + 3 * vx_x - 2 * vy_x;
                float p3y = m0_y + 3 * vx_y - 2 * vy_y;
                float u2 = 0.5f * (sx - (1));
                float v2 = 0.5f * (sy - (-2));
                // dstは補正後の値
                if(u2 + v2 <= 1) {
                  dst[ii] = p2x + (p3x - p2x) * u2 + (p0x - p2x) * v2;
                  dst[ii + 1] = p2y + (p3y - p2y) * u2 + (p0y - p2y) * v2;
                } else {
                  dst[ii] = p1x + (p0x - p1x) * (1 - u2) + (p3x - p1x) * (1 - v2);
                  dst[ii + 1] = p1y + (p0y - p1y) * (1 - u2) + (p3y - p1y) * (1 - v2);
                }
              } else if(sy >= 1) {
                // 右下の頂点
                float p0x = pt[((_col + (_row) * (_col + 1)) * 2)];
                float p0y = pt[((_col + (_row) * (_col + 1)) * 2) + 1];
                float p1x = m0_x + 3 * vx_x + 1 * vy_x;
                float p1y = m0_y + 3 * vx_y + 1 * vy_y;
                float p2x = m0_x + 1 * vx_x + 3 * vy_x;
                float p2y = m0_y + 1 * vx_y + 3 * vy_y;
                float p3x = m0_x + 3 * vx_x + 3 * vy_x;
                float p3y = m0_y + 3 * vx_y + 3 * vy_y;
                float u2 = 0.5f * (sx - (1));
                float v2 = 0.5f * (sy - (1));
                // dstは補正後の値
                if(u2 + v2 <= 1) {
                  dst[ii] = p0x + (p1x - p0x) * u2 + (p2x - p0x) * v2;
                  dst[ii + 1] = p0y + (p1y - p0y) * u2 + (p2y - p0y) * v2;
                } else {
                  dst[ii] = p3x + (p2x - p3x) * (1 - u2) + (p1x - p3x) * (1 - v2);
                  dst[ii + 1] = p3y + (p2y - p3y) * (1 - u2) + (p1y - p3y) * (1 - v2);
                }
              } else {
                // 右の辺
                t = (int)cv;
                if(t == _row) t = _row - 1;
                u = 0.5f * (sx - (1));
                v = cv - t;
                float t_over_r = (float)(t) / _row;
                float t_1_over_r = (float)(t + 1) / _row;
                float p0x = pt[(_col + (t) * (_col + 1)) * 2];
                float p0y = pt[(_col + (t) * (_col + 1)) * 2 + 1];
                float p1x = pt[(_col + (t + 1) * (_col + 1)) * 2];
                float p1y = pt[(_col + (t + 1) * (_col + 1)) * 2 + 1];
                float p2x = m0_x + 3 * vx_x + t_over_r * vy_x;
                float p2y = m0_y + 3 * vx_y + t_over_r * vy_y;
                float p3x = m0_x + 3 * vx_x + t_1_over_r * vy_x;
                float p3y = m0_y + 3 * vx_y + t_1_over_r * vy_y;
                // dstは補正後の値
                if(u + v <= 1) {
                  dst[ii] = p0x + (p2x - p0x) * u + (p1x - p0x) * v;
                  dst[ii + 1] = p0y + (p2y - p0y) * u + (p1y - p0y) * v;
                } else {
                  dst[ii] = p3x + (p1x - p3x) * (1 - u) + (p2x - p3x) * (1 - v);
                  dst[ii + 1] = p3y + (p1y - p3y) * (1 - u) + (p2y - p3y) * (1 - v);
                }
              }
            } else {
              // いずれでもない？
              if(sy <= 0) {
                // 上の辺
                t = (int)cu;
                if(t == _col) t = _col - 1;
                u = cu - t;
                v = 0.5f * (sy - (-2));
                float t_over_c = (float)(t) / _col;
                float t_1_over_c = (float)(t + 1) / _col;
                float p0x = pt[t * 2];
                float p0y = pt[t * 2 + 1];
                float p1x = pt[(t + 1) * 2];
                float p1y = pt[(t + 1) * 2 + 1];
                float p2x = m0_x + t_over_c * vx_x - 2 * vy_x;
                float p2y = m0_y + t_over_c * vx_y - 2 * vy_y;
                float p3x = m0_x + t_1_over_c * vx_x - 2 * vy_x;
                float p3y = m0_y + t_1_over_c * vx_y - 2 * vy_y;
                // dstは補正後の値
                if(u + v <= 1) {
                  dst[ii] = p2x + (p3x - p2x) * u + (p0x - p2x) * v;
                  dst[ii + 1] = p2y + (p3y - p2y) * u + (p0y - p2y) * v;
                } else {
                  dst[ii] = p1x + (p0x - p1x) * (1 - u) + (p3x - p1x) * (1 - v);
                  dst[ii + 1] = p1y + (p0y - p1y) * (1 - u) + (p3y - p1y) * (1 - v);
                }
              } else if(sy >= 1) {
                // 下の辺
                t = (int)cu;
                if(t == _col) t = _col - 1;
                u = cu - t;
                v = 0.5f * (sy - (1));
                float t_over_c = (float)(t) / _col;
                float t_1_over_c = (float)(t + 1) / _col;
                float p0x = pt[(t + (_row) * (_col + 1)) * 2];
                float p0y = pt[(t + (_row) * (_col + 1)) * 2 + 1];
                float p1x = pt[(t + 1 + (_row) * (_col + 1)) * 2];
                float p1y = pt[(t + 1 + (_row) * (_col + 1)) * 2 + 1];
                float p2x = m0_x + t_over_c * vx_x + 3 * vy_x;
                float p2y = m0_y + t_over_c * vx_y + 3 * vy_y;
                float p3x = m0_x + t_1_over_c * vx_x + 3 * vy_x;
                float p3y = m0_y + t_1_over_c * vx_y + 3 * vy_y;
                // dstは補正後の値
                if(u + v <= 1) {
                  dst[ii] = p0x + (p1x - p0x) * u + (p2x - p0x) * v;
                  dst[ii + 1] = p0y + (p1y - p0y) * u + (p2y - p0y) * v;
                } else {
                  dst[ii] = p3x + (p2x - p3x) * (1 - u) + (p1x - p3x) * (1 - v);
                  dst[ii + 1] = p3y + (p2y - p3y) * (1 - u) + (p1y - p3y) * (1 - v);
                }
              } else {
                // Reached only when sx and sy both lie strictly between 0 and 1 and the point
                // still failed the inside test; dst is not written for that point.
                UtDebug.error("error calc : %.4f , %.4f\t\t\t\t\t@@BDBoxGrid\n", sx, sy);
              }
            }
          } else {
            // Example: (4, 0.5) gives m0 + 4 * vx + 0.5 * vy. NaN coordinates also end up here
            // because every comparison with NaN fails.
            dst[ii] = m0_x + sx * vx_x + sy * vy_x;
            dst[ii + 1] = m0_y + sx * vx_y + sy * vy_y;
          }
        }

      }
    }

    /// <summary>
    /// Clamps the source to 0..1 and does no extrapolation, so points outside the grid stay on its
    /// border.
    /// </summary>
    public void transformPoints_sdk1(ModelContext mdc, IBaseContext _data,
          float[] src, float[] dst, int numPoint, int pt_offset, int pt_step) {
      BDBoxGridContext data = (BDBoxGridContext)_data;
      // u, v
      float u, v;
      // 最大格子 col + 1, row + 1
      int max_col = this.col;
      int max_row = this.row;
      // 入力と出力の個数は変わらない・・・というか出力に個数は無い
      int numPt2 = numPoint * pt_step;
      int i;
      int ui, vi;
      float up, vp;
      // 使用するポイントデータ
      float[] pts = (data.transformedPoints != null) ? data.transformedPoints : data.interpolatedPoints;
      for(int ii = pt_offset; ii < numPt2; ii += pt_step) {
        u = src[ii];
        v = src[ii + 1];
        if(u < 0) u = 0;
        else if(u > 1) u = 1;
        if(v < 0) v = 0;
        else if(v > 1) v = 1;

        u *= max_col;
        v *= max_row;

        ui = (int)u;
        vi = (int)v;

        // For col = 4, u = 1 gives ui = 3 and up = 1, which selects the second triangle and lands
        // exactly on the right border.
        if(ui > max_col - 1) {
          ui = max_col - 1;
        }

        if(vi > max_row - 1) {
          vi = max_row - 1;
        }

        up = u - ui;
        vp = v - vi;

        i = 2 * (ui + vi * (max_col + 1));

        if((up) + (vp) < 1) { //三角の中
          dst[ii] = pts[i] * (1 - up - vp) + pts[i + 2] * up + pts[i + 2 * (max_col + 1)] * vp;
          dst[ii + 1] = pts[i + 1] * (1 - up - vp) + pts[i + 3] * up + pts[i + 2 * (max_col + 1) + 1] * vp;
        } else {
          dst[ii] = pts[i + 2 * (max_col + 1) + 2] * (up - 1 + vp) + pts[i + 2 * (max_col + 1)] * (1 - up) + pts[i + 2] * (1 - vp);
          dst[ii + 1] = pts[i + 2 * (max_col + 1) + 3] * (up - 1 + vp) + pts[i + 2 * (max_col + 1) + 1] * (1 - up) + pts[i + 3] * (1 - vp);
        }

      }
    }


    public int getNumPts() {
      return (col + 1) * (row + 1);
    }


    public override int getType() {
      return 2;
    }

    /// <summary>
    /// Holds the point arrays sized by init and the cached parent index for one grid in one model.
    /// </summary>
    internal class BDBoxGridContext: IBaseContext {
      internal float[] interpolatedPoints;
      internal float[] transformedPoints;
      internal int tmpBaseDataIndex = ADrawData.BASE_INDEX_NOT_INIT;

      internal BDBoxGridContext(BDBoxGrid src)
        : base(src) {
      }
    }
  }
}

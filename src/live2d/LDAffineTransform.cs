/*
 * Holds a 2D affine matrix that maps (x, y) to (m00 x + m01 y + m02, m10 x + m11 y + m12).
 * update() turns the coefficients into state bits that transform() uses to choose a loop skipping
 * zero terms, so every coefficient change must be followed by update, as the constructor and
 * setFactor do. factorize, setFactor and interpolate convert between the matrix and a scale,
 * shear, angle and translation form, which lets two transforms be blended.
 */
using System;

namespace live2d {

  class LDAffineTransform {
    private const int MODE_UNKNOWN = -1;
    private const int MODE_IDENTITY = 0;
    private const int MODE_TRANSLATION = 1;
    private const int STATE_IDENTITY = 0;
    private const int STATE_TRANSLATE = 1;
    private const int STATE_SCALE = 2;
    private const int STATE_SHEAR = 4;
    /// <summary>
    /// The field defaults form the identity, matching the state 0 left by the parameterless
    /// constructor.
    /// </summary>
    private float m00 = 1.0f, m10;
    private float m01, m11 = 1.0f;
    private float m02, m12;
    private int state;
    private int mode;

    internal LDAffineTransform()
    {
    }

    internal LDAffineTransform(float _m00, float _m10,
             float _m01, float _m11,
             float _m02, float _m12)
    {
      this.m00 = _m00;
      this.m10 = _m10;
      this.m01 = _m01;
      this.m11 = _m11;
      this.m02 = _m02;
      this.m12 = _m12;
      update();
    }

    /// <summary>
    /// Transforms numPts x,y pairs from the start of both arrays; each pair is read before its slot
    /// is written, so srcPts and dstPts may be the same array.
    /// </summary>
    internal void transform(float[] srcPts, float[] dstPts, int numPts)
    {
      float M00, M01, M02, M10, M11, M12;	// For caching
      int srcoff = 0, dstoff = 0;
      switch (state) {

        // update only produces states 0 to 7, so those states never reach this case.
        default:
          return;

        case 7:/*TRANSLATE | SCALE | SHEAR */
          M00 = m00;
          M01 = m01;
          M02 = m02;
          M10 = m10;
          M11 = m11;
          M12 = m12;
          while (--numPts >= 0) {
            float x = srcPts[srcoff++];
            float y = srcPts[srcoff++];

            dstPts[dstoff++] = M00 * x + M01 * y + M02;
            dstPts[dstoff++] = M10 * x + M11 * y + M12;
          }
          return;

        case 6:/*SCALE | SHEAR */
          M00 = m00;
          M01 = m01;
          M10 = m10;
          M11 = m11;
          while (--numPts >= 0) {
            float x = srcPts[srcoff++];
            float y = srcPts[srcoff++];
            dstPts[dstoff++] = M00 * x + M01 * y;
            dstPts[dstoff++] = M10 * x + M11 * y;
          }
          return;

        // In shear states m00 and m11 are zero, so x' depends on y alone and y' on x alone.
        case 5:/*TRANSLATE | SHEAR */
          M01 = m01;
          M02 = m02;
          M10 = m10;
          M12 = m12;
          while (--numPts >= 0) {
            float x = srcPts[srcoff++];
            dstPts[dstoff++] = M01 * srcPts[srcoff++] + M02;
            dstPts[dstoff++] = M10 * x + M12;
          }
          return;

        case 4:/*SHEAR */
          M01 = m01;
          M10 = m10;
          while (--numPts >= 0) {
            float x = srcPts[srcoff++];
            dstPts[dstoff++] = M01 * srcPts[srcoff++];
            dstPts[dstoff++] = M10 * x;
          }
          return;

        case 3:/*TRANSLATE | SCALE */
          M00 = m00;
          M02 = m02;
          M11 = m11;
          M12 = m12;
          while (--numPts >= 0) {
            dstPts[dstoff++] = M00 * srcPts[srcoff++] + M02;
            dstPts[dstoff++] = M11 * srcPts[srcoff++] + M12;
          }
          return;

        case 2:/*SCALE */
          M00 = m00;
          M11 = m11;
          while (--numPts >= 0) {
            dstPts[dstoff++] = M00 * srcPts[srcoff++];
            dstPts[dstoff++] = M11 * srcPts[srcoff++];
          }
          return;

        case 1:/*TRANSLATE */
          M02 = m02;
          M12 = m12;
          while (--numPts >= 0) {
            dstPts[dstoff++] = srcPts[srcoff++] + M02;
            dstPts[dstoff++] = srcPts[srcoff++] + M12;
          }
          return;

        case 0:/*IDENTITY */
          // Copies numPts * 2 floats; the copy is skipped for a single array because both offsets
          // are zero here.
          if (srcPts != dstPts || srcoff != dstoff) {
            System.Array.Copy(srcPts, srcoff, dstPts, dstoff, numPts * 2);
          }
          return;
      } // switch ends
    }

    /// <summary>
    /// Compares exactly with 0 and 1: m00 = m11 = 2 with all else zero gives STATE_SCALE, and any
    /// non-zero m02 or m12 adds STATE_TRANSLATE.
    /// </summary>
    internal void update()
    {
      if (m01 == 0.0 && m10 == 0.0) {
        if (m00 == 1.0 && m11 == 1.0) {
          if (m02 == 0.0 && m12 == 0.0) {
            state = STATE_IDENTITY;
            mode = MODE_IDENTITY;
          } else {
            state = STATE_TRANSLATE;
            mode = MODE_TRANSLATION;
          }
        } else {
          if (m02 == 0.0 && m12 == 0.0) {
            state = STATE_SCALE;
            mode = MODE_UNKNOWN;
          } else {
            state = (STATE_SCALE | STATE_TRANSLATE);
            mode = MODE_UNKNOWN;
          }
        }
      } else {
        if (m00 == 0.0 && m11 == 0.0) {
          if (m02 == 0.0 && m12 == 0.0) {
            state = STATE_SHEAR;
            mode = MODE_UNKNOWN;
          } else {
            state = (STATE_SHEAR | STATE_TRANSLATE);
            mode = MODE_UNKNOWN;
          }
        } else {
          if (m02 == 0.0 && m12 == 0.0) {
            state = (STATE_SCALE | STATE_SHEAR);
            mode = MODE_UNKNOWN;
          } else {
            state = (STATE_SCALE | STATE_SHEAR | STATE_TRANSLATE);
            mode = MODE_UNKNOWN;
          }
        }
      }
    }

    /// <summary>
    /// Writes scaleX, scaleY (det / scaleX), shear and the angle atan2(m10, m00) into ret[0..3],
    /// with translation left in ret[4..5]. If scaleX is zero, ret keeps the raw matrix. Example:
    /// m00 = 0, m10 = 1, m01 = -1, m11 = 0 gives 1, 1, 0, π/2.
    /// </summary>
    internal void factorize(float[]/*ret*/ ret)
    {
      getMatrix(ret);
      float m00 = ret[0];
      float m01 = ret[2];
      float m10 = ret[1];
      float m11 = ret[3];
      float scaleX = (float)System.Math.Sqrt(m00 * m00 + m10 * m10);

      // Dividing the determinant by scaleX yields scaleY.
      float det = m00 * m11 - m01 * m10;



      if (scaleX != 0.0) {
        ret[0] = scaleX;
        ret[1] = det / scaleX;
        ret[2] = (m10 * m11 + m00 * m01) / det;
        ret[3] = (float)System.Math.Atan2(m10, m00);
      }
      return;
    }

    /// <summary>
    /// Blends the two factor forms element by element, angle included. Both are factorized before
    /// ret is written, so ret may be aa1 or aa2; the instance itself is not read.
    /// </summary>
    internal void interpolate(
      LDAffineTransform aa1,
      LDAffineTransform aa2,
      float t, LDAffineTransform ret)
    {


      float[] f1 = new float[6];
      float[] f2 = new float[6];

      aa1.factorize(/*out*/f1);
      aa2.factorize(/*out*/f2);

      float[] tfmat = new float[6];
      tfmat[0] = f1[0] + (f2[0] - f1[0]) * t;
      tfmat[1] = f1[1] + (f2[1] - f1[1]) * t;
      tfmat[2] = f1[2] + (f2[2] - f1[2]) * t;
      tfmat[3] = f1[3] + (f2[3] - f1[3]) * t;
      tfmat[4] = f1[4] + (f2[4] - f1[4]) * t;
      tfmat[5] = f1[5] + (f2[5] - f1[5]) * t;

      ret.setFactor(tfmat);

      return;
    }

    /// <summary>
    /// Feeding back (1, 1, 0, π/2) restores m00 = 0, m10 = 1, m01 = -1, m11 = 0.
    /// </summary>
    internal void setFactor(float[] fmat)
    {
      float _cos = (float)System.Math.Cos(fmat[3]);
      float _sin = (float)System.Math.Sin(fmat[3]);
      m00 = fmat[0] * _cos;
      m10 = fmat[0] * _sin;
      m01 = fmat[1] * (fmat[2] * _cos - _sin);
      m11 = fmat[1] * (fmat[2] * _sin + _cos);
      m02 = fmat[4];
      m12 = fmat[5];

      update();
    }
    internal void getMatrix(float[] ret)
    {
      ret[0] = m00;
      ret[1] = m10;
      ret[2] = m01;
      ret[3] = m11;
      ret[4] = m02;
      ret[5] = m12;
    }
  }
}

/*
 * Converts a screen touch into Live2D canvas coordinates, then hit-tests a named part by checking
 * the touch against the bounding box of each of its draw meshes. The value returned by
 * TouchToModelPosition is the touchModelPosition that IsModelTouched expects.
 */
using UnityEngine;

namespace fentedor.Util
{
    public class Live2DUtil
    {
        public static Vector2 TouchToModelPosition (live2d.Live2DModelUnity model, Transform transform, Vector3 touchPosition)
        {
            // Setting depth to the camera's negated z maps the point onto world z = 0 when the
            // camera looks along z.
            touchPosition.z = -Camera.main.transform.position.z;
            var touch = Camera.main.ScreenToWorldPoint(touchPosition);
            var modelTouched = touch - transform.position;
            // Ortho(0, w, w, 0) gives m00 = 2/w, m03 = −1, m11 = −2/w and m13 = 1, so mX = (x +
            // 1)·w/2 and mY = (1 − y)·w/2. With w = 1280, offset (0, 0) maps to (640, 640) and
            // (−1, 1) maps to (0, 0). Canvas width is used for both axes.
            var mat = Matrix4x4.Ortho(0, model.getCanvasWidth(), model.getCanvasWidth(), 0, 0, 0);
            var mX = (modelTouched.x - mat.m03) / mat.m00;
            var mY = (modelTouched.y - mat.m13) / mat.m11;
            return new Vector2(mX, mY);
        }

        public static bool IsModelTouched (live2d.Live2DModelUnity model, string partsId, Vector2 touchModelPosition)
        {
            // A part id the model does not know gives a negative index, which counts as no hit.
            var partsIndex = model.getPartsDataIndex(partsId);
            if (partsIndex < 0) {
                return false;
            }

            var parts = model.getModelImpl().getPartsDataList()[partsIndex];
            var drawData = parts.getDrawData();
            var mocHandler = model.getModelContext();
            // The search ends at the first draw mesh whose box contains the point.
            for (int i = 0, max = drawData.Count; i < max; i++)
            {
                var d = drawData[i];
                var id = d.getDrawDataID();
                var di = mocHandler.getDrawDataIndex(id);
                var points = model.getTransformedPoints(di);
                var hasHit = DoesAABBContainPoint(model, points, touchModelPosition);
                if (hasHit)
                {
                    return true;
                }
            }
            return false;
        }

        static bool DoesAABBContainPoint (live2d.ALive2DModel model, float[] pointCloud, Vector2 point)
        {
            if (pointCloud == null || pointCloud.Length == 0)
            {
                return false;
            }
            // Seeding min with the canvas size and max with 0 means min never exceeds the canvas
            // size and max never drops below 0.
            var min_x = model.getCanvasWidth();
            var max_x = 0f;
            var min_y = model.getCanvasHeight();
            var max_y = 0f;

            // Points are read as interleaved x, y pairs.
            for (var i = 0; i < pointCloud.Length; i += 2)
            {
                var x = pointCloud[i];
                var y = pointCloud[i + 1];
                if (x < min_x)
                {
                    min_x = x;
                }
                if (x > max_x)
                {
                    max_x = x;
                }
                if (y < min_y)
                {
                    min_y = y;
                }
                if (y > max_y)
                {
                    max_y = y;
                }
            }

            // Points exactly on the edges count as inside.
            if (point.x < min_x)
            {
                return false;
            }
            if (point.x > max_x)
            {
                return false;
            }
            
            if (point.y > max_y)
            {
                return false;
            }
            if (point.y < min_y)
            {
                return false;
            }

            return true;
        }
    }
}

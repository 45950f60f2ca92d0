/*
 * Wraps Unity calls used by the drawing code. Shader parameter setters send each value either to a
 * Material or to a MaterialPropertyBlock, chosen by drawMeshNow. The probes read the current stack
 * trace to tell whether the caller is in an Update/LateUpdate or a post-render callback. They also
 * check the editor's major version and test once whether a render texture can be created, keeping
 * that answer in two static fields for later calls.
 */
using System;
namespace live2d
{
    using UnityEngine;
    class UtUnity
    {
        static bool DEBUG_SET_PARAMS = false;
        static internal void destroy(UnityEngine.Object obj)
        {
            // The true argument also allows asset objects to be destroyed, not only scene
            // instances.
            UnityEngine.Object.DestroyImmediate(obj, true);
        }



        /// <summary>
        /// When drawMeshNow is true the value is written onto the Material itself, so every later
        /// draw with that material sees it. Otherwise it goes on the property block, applied per
        /// draw. The int overloads below take a shader property ID instead of a name.
        /// </summary>
        static internal void setTexture(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, string id, Texture tex)
        {
            if (drawMeshNow){m.SetTexture(id, tex);}
            else           {mpb.SetTexture(id, tex);}
        }



        static internal void setTexture(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, int id, Texture tex)
        {
            if (drawMeshNow){m.SetTexture(id, tex);}
            else            {mpb.SetTexture(id, tex);}
        }



        static internal void setMatrix(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, string id, Matrix4x4 matrix)
        {
            if (drawMeshNow){m.SetMatrix(id, matrix);}
            else            {mpb.SetMatrix(id, matrix);}
        }



        static internal void setMatrix(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, int id, Matrix4x4 matrix)
        {
            if (drawMeshNow){m.SetMatrix(id, matrix);}
            else            {mpb.SetMatrix(id, matrix);}
        }



        static internal void setFloat(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, string id, float value)
        {
            if (drawMeshNow){m.SetFloat(id, value);}
            else            {mpb.SetFloat(id, value);}
        }



        static internal void setFloat(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, int id, float value)
        {
            if (drawMeshNow){m.SetFloat(id, value);}
            else            {mpb.SetFloat(id, value);}
        }



        static internal void setVector(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, string id, Vector4 vec)
        {
            if (drawMeshNow){m.SetVector(id, vec);}
            else            {mpb.SetVector(id, vec);}
        }



        static internal void setVector(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, int id, Vector4 vec)
        {
            if (drawMeshNow){m.SetVector(id, vec);}
            else            {mpb.SetVector(id, vec);}
        }



        static internal void setColor(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, string id, Color col)
        {
            if (drawMeshNow){m.SetColor(id, col);}
            else            {mpb.SetColor(id, col);}
        }



        static internal void setColor(bool drawMeshNow, Material m, MaterialPropertyBlock mpb, int id, Color col)
        {
            if (drawMeshNow){m.SetColor(id, col);}
            else            {mpb.SetColor(id, col);}
        }



        static internal bool isInUpdate()
        {
            string stackTrace = UnityEngine.StackTraceUtility.ExtractStackTrace();
            // LastIndexOf searches backward from the third-to-last character, skipping the
            // trailing line break, so only the outermost frame lines of the trace are searched.
            int idx2 = stackTrace.LastIndexOf('\n', stackTrace.Length -3 );
            if(stackTrace.IndexOf("UnityEditor.", idx2) == idx2){
            	idx2 = stackTrace.LastIndexOf('\n', idx2 -1);
            }
            // A call nested deeper under Update is not seen unless that frame lies in this tail.
            if (stackTrace.IndexOf(":Update()", idx2) >= 0 || stackTrace.IndexOf(":LateUpdate()", idx2) >= 0)
            {
                return true;
            }
            return false;
        }



        static internal bool isInPostRender()
        {
        	// On the iOS player the stack trace is not read and the answer is always true.
        	if(Application.platform == RuntimePlatform.IPhonePlayer){
        		return true;
        	}
            string stackTrace = UnityEngine.StackTraceUtility.ExtractStackTrace();
            // Unlike isInUpdate, this searches the whole trace, so any frame inside OnPostRender
            // or OnRenderObject counts.
            if (stackTrace.IndexOf("OnPostRender()") == -1 && stackTrace.IndexOf("OnRenderObject()") == -1)
            {
                return false;
            }
            return true;
        }

        static internal bool isUnity4()
        {
            return Application.unityVersion.StartsWith("4");
        }

        static bool isCheckedClippingMaskAvailable = false;
        static bool isPro = false;
        static internal bool isClippingMaskAvailable()
        {
            if (isCheckedClippingMaskAvailable)
            {
                return isPro;
            }
            // The flag is set before probing, so only the first call runs the test; later calls
            // return isPro.
            isCheckedClippingMaskAvailable = true;
            RenderTexture testTex = new RenderTexture(1, 1, 0, RenderTextureFormat.ARGB32);
            // Create reports whether the texture could actually be allocated; the 1x1 texture
            // exists only for this test.
            isPro = testTex.Create();
            destroy(testTex);
            return isPro;
        }


    }
}

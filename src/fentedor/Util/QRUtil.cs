/*
 * Decodes a barcode in the webcam's current frame with ZXing's BarcodeReader and returns its text,
 * or null when none is found. A new reader is created on each call.
 */
using ZXing;
using ZXing.QrCode;
using UnityEngine;

namespace fentedor.Util
{
    public class QRUtil
    {
        public static string Read (WebCamTexture webCamTexture)
        {
            var reader = new BarcodeReader ();
            var data = webCamTexture.GetPixels32 ();
        
            var w = webCamTexture.width;
            var h = webCamTexture.height;

            var result = reader.Decode( data, w, h );
            return null != result ? result.Text : null;
        }
    }
}

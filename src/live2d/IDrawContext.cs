namespace live2d {

  /// <summary>
  /// 描画時の情報
  /// 
  /// Context : パーツの変形情報（乗算済み）とか、補間済み描画データとがとか座標変換済み描画データとかがはいってる。
  /// </summary>
  public class IDrawContext {
    /// <summary>
    /// パラメータアウトフラグ
    /// 
    /// SDKの初期化当初、使用:パラメータIDの外側を参照して制御に影響を与えている。
    /// </summary>
    public bool[] paramOutside = new bool[1];
    /// <summary>
    /// フレームバッファ上のクリッピングのための変数。
    /// </summary>
    internal ClippingManagerUnity.ClipContext clipBufPre_clipContext = null;


    /// <summary>
    /// IDrawData 元データのポインタ
    /// </summary>
    public IDrawData srcPtr;

    /// <summary>
    /// パーツインデックス
    /// </summary>
    public int partsIndex;

    /// <summary>
    /// 補間済み描画順
    /// </summary>
    public int interpolatedDrawOrder;

    /// <summary>
    /// 補間済み不透明度
    /// </summary>
    public float interpolatedOpacity;

    public bool available = true; // 「有効か」フラグ

    public float partsOpacity; // パーツ不透明度

    /// <summary>
    /// This value is overwritten from the deformer's total opacity during setupTransform.
    /// </summary>
    public float baseOpacity = 1; // 乗算済み不透明度 for Variation

    /// <summary>
    /// Only subclasses create contexts, each tied to its source drawable.
    /// </summary>
    protected IDrawContext(IDrawData src) {
      srcPtr = src;
    }

    public bool isParamOutside() {
      return paramOutside[0];
    }

    /// <summary>
    /// 初期化に失敗しているかどうかを参照する。
    /// </summary>
    public bool isAvailable() {
      // A context is usable only if the transform succeeded and the parameters are inside the
      // range.
      return available && !paramOutside[0];
    }

    public IDrawData getSrcPtr() {
      return srcPtr;
    }
  }
}

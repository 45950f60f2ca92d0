/*
 * Exception that carries a drawable ID and a location tag; toString appends both to the base
 * message as " id[ID] tag", and DDTexture wraps its other failures in it.
 */
namespace live2d {

  internal class Live2DException : System.Exception {
    internal const long serialVersionUID = -1L;

    internal string id;
    internal string live2d_message;

    internal Live2DException() {
    }

    internal Live2DException(System.Exception e) {
    }

    internal Live2DException(System.Exception e, string id, string live2d_message) {
      this.id = id;
      this.live2d_message = live2d_message;
    }

    internal string toString() {
      return base.Message + string.Format(" id[{0}] {1}", this.id, this.live2d_message);
    }
  }
}

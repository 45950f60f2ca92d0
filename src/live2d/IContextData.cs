/*
 * Empty class with only a public parameterless constructor.
 */
namespace live2d{
	public class IContextData{
		public IContextData () {
		}
	}
}

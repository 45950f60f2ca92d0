/*
 * Base of string-valued IDs whose ToString hides object's rather than overriding it, plus one call
 * releasing stored data for four ID kinds.
 */
namespace live2d
{

	public class ID
	{
		protected string id;

		public new string ToString()
		{
			return this.id;
		}

		public static void releaseStored_notForClientCall()
		{
			ParamID.releaseStored_exe_notForClientCall();
			BaseDataID.releaseStored_exe_notForClientCall();
			DrawDataID.releaseStored_exe_notForClientCall();
			PartsDataID.releaseStored_exe_notForClientCall();
		}
	}
}

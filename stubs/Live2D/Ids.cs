// Stand-in for the Live2D Cubism 2 runtime core (a renderer: not rebuilt): the interned ID types.
// src/live2d compares IDs by reference, so each name maps to one object until the tables are cleared.
using System.Collections.Generic;

namespace live2d.io
{
	/// <summary>FileFormat2 imports this namespace; the stand-in reads no binary moc.</summary>
	internal class IoPlaceholder
	{
	}
}

namespace live2d
{
	static class IdTable
	{
		/// <summary>The one ID object of a name, made on first use.</summary>
		internal static T get<T>(Dictionary<string, T> stored, string id, System.Func<string, T> make)
		{
			T ret;
			if (!stored.TryGetValue(id, out ret))
			{
				ret = make(id);
				stored[id] = ret;
			}
			return ret;
		}
	}

	public class ParamID : ID
	{
		static Dictionary<string, ParamID> _stored = new Dictionary<string, ParamID>();

		ParamID(string id)
		{
			this.id = id;
		}

		public static ParamID getID(string id)
		{
			return IdTable.get(_stored, id, s => new ParamID(s));
		}

		public static void releaseStored_exe_notForClientCall()
		{
			_stored.Clear();
		}
	}

	public class BaseDataID : ID
	{
		static Dictionary<string, BaseDataID> _stored = new Dictionary<string, BaseDataID>();

		BaseDataID(string id)
		{
			this.id = id;
		}

		public static BaseDataID getID(string id)
		{
			return IdTable.get(_stored, id, s => new BaseDataID(s));
		}

		/// <summary>The root: a drawable or deformer that names it has no parent deformer.</summary>
		public static BaseDataID DST_BASE_ID()
		{
			return getID("DST_BASE");
		}

		public static void releaseStored_exe_notForClientCall()
		{
			_stored.Clear();
		}
	}

	public class DrawDataID : ID
	{
		static Dictionary<string, DrawDataID> _stored = new Dictionary<string, DrawDataID>();

		DrawDataID(string id)
		{
			this.id = id;
		}

		public static DrawDataID getID(string id)
		{
			return IdTable.get(_stored, id, s => new DrawDataID(s));
		}

		public static void releaseStored_exe_notForClientCall()
		{
			_stored.Clear();
		}
	}

	public class PartsDataID : ID
	{
		static Dictionary<string, PartsDataID> _stored = new Dictionary<string, PartsDataID>();

		PartsDataID(string id)
		{
			this.id = id;
		}

		public static PartsDataID getID(string id)
		{
			return IdTable.get(_stored, id, s => new PartsDataID(s));
		}

		public static void releaseStored_exe_notForClientCall()
		{
			_stored.Clear();
		}
	}
}

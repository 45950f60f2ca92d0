// Stand-in for the Live2D Cubism 2 runtime core (a renderer: not rebuilt): SDK settings, clock,
// debug output and parameter interpolation.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace live2d
{
	public static class Live2D
	{
		/// <summary>Whether drawables still interpolate when a parameter is out of its pivot range.</summary>
		public static bool L2D_OUTSIDE_PARAM_AVAILABLE = false;

		public const int L2D_RENDER_DRAW_MESH_NOW = 0;
		public const int L2D_RENDER_DRAW_MESH = 1;

		static bool _initialized;

		public static void init()
		{
			if (_initialized)
			{
				return;
			}
			_initialized = true;
			// The shader set is shared by every model's draw param.
			Live2DShaderUnity2.getInstance();
		}

		/// <summary>Side of the square render texture that clipping masks are drawn into.</summary>
		public static int getClippingMaskBufferSize()
		{
			return 256;
		}
	}

	/// <summary>
	/// The clock that motions, blink and breath run on. It follows the engine's frame clock
	/// (Time.realtimeSinceStartup) unless a user time is set.
	/// </summary>
	public static class UtSystem
	{
		static long _userTimeMSec = -1;

		public static long getUserTimeMSec()
		{
			return _userTimeMSec < 0 ? getSystemTimeMSec() : _userTimeMSec;
		}

		/// <summary>Fixes the clock at the given time; a negative value gives it back to the system clock.</summary>
		public static void setUserTimeMSec(long t)
		{
			_userTimeMSec = t;
		}

		public static long getSystemTimeMSec()
		{
			return (long)(UnityEngine.Time.realtimeSinceStartup * 1000.0);
		}
	}

	internal static class UtDebug
	{
		static readonly Regex _printf = new Regex("%[-+ 0-9.]*[dfsx]");

		/// <summary>Accepts both {0} and printf-style (%.4f) placeholders.</summary>
		static string format(string fmt, object[] a)
		{
			if (a == null || a.Length == 0)
			{
				return fmt;
			}
			int n = 0;
			fmt = _printf.Replace(fmt, m => "{" + (n++) + "}");
			try
			{
				return string.Format(fmt, a);
			}
			catch (System.FormatException)
			{
				return fmt + " " + string.Join(", ", a);
			}
		}

		internal static void print(string fmt, params object[] a)
		{
			UnityEngine.Debug.Log(format(fmt, a).TrimEnd());
		}

		internal static void println(string s)
		{
			UnityEngine.Debug.Log(s);
		}

		internal static void error(string fmt, params object[] a)
		{
			UnityEngine.Debug.LogError(format(fmt, a).TrimEnd());
		}
	}

	/// <summary>
	/// Interpolation of per-pivot values by the current parameters. Only the moc reader's deformers
	/// and drawables (BDBoxGrid, DDTexture) call it, and the stand-in loads none of them.
	/// </summary>
	internal static class UtInterpolate
	{
		internal static int interpolateInt(ModelContext mdc, PivotManager pivotMgr, bool[] outside, int[] pivotValues)
		{
			throw new System.NotSupportedException("pivot interpolation needs the Live2D core");
		}

		internal static float interpolateFloat(ModelContext mdc, PivotManager pivotMgr, bool[] outside, float[] pivotValues)
		{
			throw new System.NotSupportedException("pivot interpolation needs the Live2D core");
		}

		internal static void interpolatePoints(ModelContext mdc, PivotManager pivotMgr, bool[] outside, int numPts, List<float[]> pivotPoints, float[] dst, int offset, int step)
		{
			throw new System.NotSupportedException("pivot interpolation needs the Live2D core");
		}
	}
}

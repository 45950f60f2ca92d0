// Stand-in for the Live2D Cubism 2 runtime core (a renderer: not rebuilt): motions. Live2DMotion
// reads .mtn text:
//   # comment
//   $fps=30  $fadein=1000  $fadeout=1000     (ms; other $ keys and LAYOUT: lines are ignored)
//   <PARAM_ID>=v0,v1,...                    one value per frame, eased in and out by the fades
//   VISIBLE:<PARTS_ID>=v0,v1,...            sets the parameter named by the part, which the pose reads
// A motion lasts frames / fps; MotionQueueManager plays them on src/live2d's MotionQueueEnt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace live2d
{
	public abstract class AMotion
	{
		protected int fadeInMsec = 1000;
		protected int fadeOutMsec = 1000;

		public int getFadeIn()
		{
			return fadeInMsec;
		}

		public int getFadeOut()
		{
			return fadeOutMsec;
		}

		/// <summary>Length of one play; -1 for no end.</summary>
		public abstract int getDurationMSec();

		/// <summary>
		/// Starts the entry on its first update, applies the motion with its fade weight, and
		/// finishes the entry once an update comes after its end time.
		/// </summary>
		internal void updateParam(ALive2DModel model, MotionQueueEnt ent)
		{
			if (!ent.available || ent.finished)
			{
				return;
			}
			long now = UtSystem.getUserTimeMSec();
			if (ent.startTimeMSec < 0)
			{
				ent.startTimeMSec = now;
				ent.fadeInStartTimeMSec = now;
				int duration = getDurationMSec();
				// A fade-out asked for before the start keeps its earlier end.
				if (ent.endTimeMSec < 0)
				{
					ent.endTimeMSec = duration < 0 ? -1 : ent.startTimeMSec + duration;
				}
			}
			float fadeIn = fadeInMsec <= 0 ? 1 : ease((now - ent.fadeInStartTimeMSec) / (float)fadeInMsec);
			float fadeOut = (fadeOutMsec <= 0 || ent.endTimeMSec < 0) ? 1 : ease((ent.endTimeMSec - now) / (float)fadeOutMsec);
			updateParamExe(model, now - ent.startTimeMSec, fadeIn * fadeOut);
			if (ent.endTimeMSec >= 0 && ent.endTimeMSec < now)
			{
				ent.finished = true;
			}
		}

		/// <summary>Sine ease over 0..1, clamped.</summary>
		static float ease(float t)
		{
			if (t <= 0)
			{
				return 0;
			}
			if (t >= 1)
			{
				return 1;
			}
			return (float)(0.5 - 0.5 * Math.Cos(t * Math.PI));
		}

		/// <summary>Applies the motion at the given time since its start.</summary>
		protected abstract void updateParamExe(ALive2DModel model, long elapsedMSec, float weight);
	}

	public class Live2DMotion : AMotion
	{
		class Curve
		{
			internal string id;
			internal bool visible;
			internal float[] values;
		}

		float _fps = 30;
		int _frames;
		List<Curve> _curves = new List<Curve>();

		public static Live2DMotion loadMotion(byte[] buf)
		{
			Live2DMotion motion = new Live2DMotion();
			string[] lines = Encoding.UTF8.GetString(buf).Split('\n');
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n].Trim().TrimStart('\uFEFF');
				int eq = line.IndexOf('=');
				if (line.Length == 0 || line[0] == '#' || eq < 0)
				{
					continue;
				}
				string key = line.Substring(0, eq).Trim();
				string value = line.Substring(eq + 1).Trim();
				try
				{
					if (key[0] == '$')
					{
						switch (key)
						{
							case "$fps":
								motion._fps = number(value);
								break;
							case "$fadein":
								motion.fadeInMsec = (int)number(value);
								break;
							case "$fadeout":
								motion.fadeOutMsec = (int)number(value);
								break;
						}
						continue;
					}
					if (key.StartsWith("LAYOUT:", StringComparison.Ordinal))
					{
						continue;
					}
					Curve curve = new Curve();
					curve.visible = key.StartsWith("VISIBLE:", StringComparison.Ordinal);
					curve.id = curve.visible ? key.Substring(8) : key;
					string[] items = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					curve.values = new float[items.Length];
					for (int i = 0; i < items.Length; i++)
					{
						curve.values[i] = number(items[i]);
					}
					motion._curves.Add(curve);
					motion._frames = Math.Max(motion._frames, items.Length);
				}
				catch (FormatException)
				{
					throw new FormatException(string.Format("mtn line {0}: bad number: {1}", n + 1, line));
				}
			}
			if (motion._fps <= 0)
			{
				throw new FormatException("mtn: $fps must be positive");
			}
			return motion;
		}

		static float number(string s)
		{
			return float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public override int getDurationMSec()
		{
			return (int)(_frames * 1000 / _fps);
		}

		/// <summary>Values between frames are interpolated linearly; after the last frame it is held.</summary>
		protected override void updateParamExe(ALive2DModel model, long elapsedMSec, float weight)
		{
			float t = elapsedMSec * _fps / 1000f;
			int f = (int)t;
			float frac = t - f;
			foreach (Curve c in _curves)
			{
				if (c.values.Length == 0)
				{
					continue;
				}
				int last = c.values.Length - 1;
				float v0 = c.values[Math.Min(f, last)];
				float v1 = c.values[Math.Min(f + 1, last)];
				float v = v0 + (v1 - v0) * frac;
				if (c.visible)
				{
					model.setParamFloat(c.id, v);
				}
				else
				{
					model.setParamFloat(c.id, v, weight);
				}
			}
		}
	}

	/// <summary>Plays motions: a new one fades the playing ones out; finished entries are dropped.</summary>
	public class MotionQueueManager
	{
		List<MotionQueueEnt> _motions = new List<MotionQueueEnt>();

		/// <summary>Returns the entry number. isDelete (free the motion when done) means nothing to the GC.</summary>
		public int startMotion(AMotion motion, bool isDelete)
		{
			if (motion == null)
			{
				return -1;
			}
			foreach (MotionQueueEnt e in _motions)
			{
				e.startFadeout(e.motion.getFadeOut());
			}
			MotionQueueEnt ent = new MotionQueueEnt();
			ent.motion = motion;
			_motions.Add(ent);
			return ent.motionQueueEntNo;
		}

		/// <summary>Applies every playing motion; returns whether any was applied.</summary>
		public bool updateParam(ALive2DModel model)
		{
			bool updated = false;
			for (int i = 0; i < _motions.Count; i++)
			{
				MotionQueueEnt ent = _motions[i];
				ent.motion.updateParam(model, ent);
				updated = true;
				if (ent.isFinished())
				{
					_motions.RemoveAt(i--);
				}
			}
			return updated;
		}

		public bool isFinished()
		{
			foreach (MotionQueueEnt ent in _motions)
			{
				if (!ent.isFinished())
				{
					return false;
				}
			}
			return true;
		}
	}
}

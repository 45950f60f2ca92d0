// Stand-in for the Live2D Cubism 2 runtime's framework layer (a renderer: not rebuilt): eye target
// smoothing, eye blink (as this app changed it), pose and hair physics on the model's parameters.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace live2d.framework
{
	/// <summary>A point in -1..1 that chases its target with limited speed and acceleration.</summary>
	public class L2DTargetPoint
	{
		const float MAX_SPEED = 4.0f;		// units per second
		const float TIME_TO_MAX_SPEED = 0.15f;	// seconds

		float _targetX;
		float _targetY;
		float _x;
		float _y;
		float _vx;
		float _vy;
		long _lastTimeMSec = -1;

		public void Set(float x, float y)
		{
			_targetX = x;
			_targetY = y;
		}

		public void update()
		{
			long now = UtSystem.getUserTimeMSec();
			float dt = _lastTimeMSec < 0 ? 0 : Math.Min((now - _lastTimeMSec) / 1000f, 0.1f);
			_lastTimeMSec = now;
			float dx = _targetX - _x;
			float dy = _targetY - _y;
			float dist = (float)Math.Sqrt(dx * dx + dy * dy);
			if (dt <= 0 || dist == 0)
			{
				return;
			}
			float accel = MAX_SPEED / TIME_TO_MAX_SPEED;
			// Steer towards the target at most accel * dt, at a speed that can still stop there.
			float speed = Math.Min(MAX_SPEED, (float)Math.Sqrt(2 * accel * dist));
			float ax = speed * dx / dist - _vx;
			float ay = speed * dy / dist - _vy;
			float a = (float)Math.Sqrt(ax * ax + ay * ay);
			if (a > accel * dt)
			{
				ax *= accel * dt / a;
				ay *= accel * dt / a;
			}
			_vx += ax;
			_vy += ay;
			_x += _vx * dt;
			_y += _vy * dt;
			// Stop on the target instead of passing it.
			if ((_targetX - _x) * dx + (_targetY - _y) * dy <= 0)
			{
				_x = _targetX;
				_y = _targetY;
				_vx = _vy = 0;
			}
		}

		public float getX()
		{
			return _x;
		}

		public float getY()
		{
			return _y;
		}
	}

	/// <summary>
	/// Blinks both eyes between shut and their open value. The open value starts at 1 and is taken
	/// from the model by UpdateMaxEyeParam (the app calls it when its motions end, so the eyes keep
	/// the openness a motion left; an eye no motion touched keeps its open value).
	/// </summary>
	public class L2DEyeBlink
	{
		enum State { First, Interval, Closing, Closed, Opening }

		const int INTERVAL_MSEC = 4000;
		const int CLOSING_MSEC = 100;
		const int CLOSED_MSEC = 50;
		const int OPENING_MSEC = 150;
		static readonly Random _random = new Random();

		string _eyeLId;
		string _eyeRId;
		float _maxL = 1;
		float _maxR = 1;
		float _lastL = float.NaN;
		float _lastR = float.NaN;
		State _state = State.First;
		long _stateStartMSec;
		long _nextBlinkMSec;

		public L2DEyeBlink(string eyeLParamId, string eyeRParamId)
		{
			_eyeLId = eyeLParamId;
			_eyeRId = eyeRParamId;
		}

		/// <summary>Takes the eyes' current values as their open value, unless they are what the blink last wrote.</summary>
		public void UpdateMaxEyeParam(Live2DModelUnity model)
		{
			_maxL = openValue(model, _eyeLId, _lastL, _maxL);
			_maxR = openValue(model, _eyeRId, _lastR, _maxR);
		}

		static float openValue(Live2DModelUnity model, string id, float lastWritten, float max)
		{
			if (!model.hasParam(id) || model.getParamFloat(id) == lastWritten)
			{
				return max;
			}
			return model.getParamFloat(id);
		}

		public void updateParam(Live2DModelUnity model)
		{
			long now = UtSystem.getUserTimeMSec();
			float open;
			switch (_state)
			{
				case State.Closing:
					open = 1 - phase(now, CLOSING_MSEC, State.Closed);
					break;
				case State.Closed:
					phase(now, CLOSED_MSEC, State.Opening);
					open = 0;
					break;
				case State.Opening:
					open = phase(now, OPENING_MSEC, State.Interval);
					break;
				case State.Interval:
					if (_nextBlinkMSec <= now)
					{
						_state = State.Closing;
						_stateStartMSec = now;
					}
					open = 1;
					break;
				default:
					_state = State.Interval;
					_nextBlinkMSec = now + _random.Next(INTERVAL_MSEC / 2, INTERVAL_MSEC * 3 / 2);
					open = 1;
					break;
			}
			_lastL = open * _maxL;
			_lastR = open * _maxR;
			model.setParamFloat(_eyeLId, _lastL);
			model.setParamFloat(_eyeRId, _lastR);
		}

		/// <summary>Progress 0..1 through the current state; moves on to next when it is over.</summary>
		float phase(long now, int lengthMSec, State next)
		{
			float t = (now - _stateStartMSec) / (float)lengthMSec;
			if (t < 1)
			{
				return t;
			}
			_state = next;
			_stateStartMSec = now;
			if (next == State.Interval)
			{
				_nextBlinkMSec = now + _random.Next(INTERVAL_MSEC / 2, INTERVAL_MSEC * 3 / 2);
			}
			return 1;
		}
	}

	/// <summary>
	/// pose.json: groups of parts of which one is shown at a time. The shown part of a group is the
	/// first whose parameter of the same name (set by a motion's VISIBLE: line) is not 0; it fades in
	/// while the others fade out. Linked parts copy their part's opacity.
	/// </summary>
	public class L2DPose
	{
		const float DEFAULT_FADE_MSEC = 500;

		class Part
		{
			internal string id;
			internal List<string> links = new List<string>();
		}

		List<Part[]> _groups = new List<Part[]>();
		int[] _shown;
		float _fadeMSec = DEFAULT_FADE_MSEC;
		long _lastTimeMSec = -1;

		public static L2DPose load(byte[] buf)
		{
			L2DPose pose = new L2DPose();
			using (JsonDocument doc = JsonDocument.Parse(Encoding.UTF8.GetString(buf).TrimStart('\uFEFF')))
			{
				JsonElement root = doc.RootElement;
				JsonElement e;
				if (root.TryGetProperty("fade_in", out e))
				{
					pose._fadeMSec = e.GetSingle();
				}
				foreach (JsonElement group in root.GetProperty("parts_visible").EnumerateArray())
				{
					List<Part> parts = new List<Part>();
					foreach (JsonElement item in group.GetProperty("group").EnumerateArray())
					{
						Part part = new Part();
						part.id = item.GetProperty("id").GetString();
						if (item.TryGetProperty("link", out e))
						{
							foreach (JsonElement link in e.EnumerateArray())
							{
								part.links.Add(link.GetString());
							}
						}
						parts.Add(part);
					}
					pose._groups.Add(parts.ToArray());
				}
			}
			pose._shown = new int[pose._groups.Count];
			return pose;
		}

		public void updateParam(Live2DModelUnity model)
		{
			long now = UtSystem.getUserTimeMSec();
			bool first = _lastTimeMSec < 0;
			float step = first ? 1 : (now - _lastTimeMSec) / Math.Max(_fadeMSec, 1f);
			_lastTimeMSec = now;
			for (int g = 0; g < _groups.Count; g++)
			{
				Part[] parts = _groups[g];
				for (int i = 0; i < parts.Length; i++)
				{
					if (model.getParamFloat(parts[i].id) != 0)
					{
						_shown[g] = i;
						break;
					}
				}
				float shown = first ? 1 : Math.Min(1, model.getPartsOpacity(parts[_shown[g]].id) + step);
				for (int i = 0; i < parts.Length; i++)
				{
					float opacity = i == _shown[g] ? shown : Math.Min(model.getPartsOpacity(parts[i].id), 1 - shown);
					model.setPartsOpacity(parts[i].id, opacity);
					foreach (string link in parts[i].links)
					{
						model.setPartsOpacity(link, opacity);
					}
				}
			}
		}
	}

	/// <summary>
	/// physics.json: each hair is a damped pendulum whose pivot is moved (x, y) and tilted (angle)
	/// by its source parameters; its swing angle (angle) or angular speed (var) drives the targets.
	/// </summary>
	public class L2DPhysics
	{
		const float GRAVITY = 9.8f;
		const float MAX_STEP_SEC = 1 / 60f;

		class Param
		{
			internal string id;
			internal string type;
			internal float scale = 1;
			internal float weight = 1;
		}

		class Hair
		{
			internal float length = 1;
			internal float regist = 0.5f;
			internal float mass = 1;
			internal List<Param> src = new List<Param>();
			internal List<Param> targets = new List<Param>();
			internal float angle;		// radians from hanging straight down
			internal float velocity;		// radians per second
			internal float lastX;
			internal float lastY;
			internal float lastVX;
			internal float lastVY;
			internal bool started;
		}

		List<Hair> _hairs = new List<Hair>();
		long _lastTimeMSec = -1;

		public static L2DPhysics load(byte[] buf)
		{
			L2DPhysics physics = new L2DPhysics();
			using (JsonDocument doc = JsonDocument.Parse(Encoding.UTF8.GetString(buf).TrimStart('\uFEFF')))
			{
				foreach (JsonElement h in doc.RootElement.GetProperty("physics_hair").EnumerateArray())
				{
					Hair hair = new Hair();
					JsonElement setup;
					if (h.TryGetProperty("setup", out setup))
					{
						hair.length = number(setup, "length", hair.length);
						hair.regist = number(setup, "regist", hair.regist);
						hair.mass = number(setup, "mass", hair.mass);
					}
					readParams(h, "src", hair.src);
					readParams(h, "targets", hair.targets);
					physics._hairs.Add(hair);
				}
			}
			return physics;
		}

		static void readParams(JsonElement hair, string name, List<Param> list)
		{
			foreach (JsonElement e in hair.GetProperty(name).EnumerateArray())
			{
				Param p = new Param();
				p.id = e.GetProperty("id").GetString();
				p.type = e.GetProperty("ptype").GetString();
				p.scale = number(e, "scale", 1);
				p.weight = number(e, "weight", 1);
				list.Add(p);
			}
		}

		static float number(JsonElement e, string name, float otherwise)
		{
			JsonElement v;
			return e.TryGetProperty(name, out v) ? v.GetSingle() : otherwise;
		}

		public void updateParam(Live2DModelUnity model)
		{
			long now = UtSystem.getUserTimeMSec();
			float dt = _lastTimeMSec < 0 ? 0 : Math.Min((now - _lastTimeMSec) / 1000f, 0.1f);
			_lastTimeMSec = now;
			foreach (Hair hair in _hairs)
			{
				float x = 0, y = 0, tilt = 0;
				foreach (Param p in hair.src)
				{
					float v = model.getParamFloat(p.id) * p.scale * p.weight;
					if (p.type == "x")
					{
						x += v;
					}
					else if (p.type == "y")
					{
						y += v;
					}
					else if (p.type == "angle")
					{
						tilt += v * (float)Math.PI / 180;
					}
				}
				step(hair, x, y, tilt, dt);
				foreach (Param p in hair.targets)
				{
					float v = p.type == "var" ? hair.velocity : hair.angle * 180 / (float)Math.PI;
					model.setParamFloat(p.id, v * p.scale, p.weight);
				}
			}
		}

		/// <summary>
		/// Integrates the pendulum over dt: the pivot's sideways acceleration swings it, its upward
		/// acceleration adds to gravity.
		/// </summary>
		static void step(Hair hair, float x, float y, float tilt, float dt)
		{
			if (!hair.started || dt <= 0)
			{
				hair.started = true;
				hair.lastX = x;
				hair.lastY = y;
				hair.lastVX = hair.lastVY = 0;
				return;
			}
			float vx = (x - hair.lastX) / dt;
			float vy = (y - hair.lastY) / dt;
			float ax = (vx - hair.lastVX) / dt;
			float g = GRAVITY + (vy - hair.lastVY) / dt;
			hair.lastX = x;
			hair.lastY = y;
			hair.lastVX = vx;
			hair.lastVY = vy;
			float length = hair.length > 0 ? hair.length : 1;
			float damping = hair.regist / (hair.mass > 0 ? hair.mass : 1);
			for (float left = dt; left > 0; left -= MAX_STEP_SEC)
			{
				float h = Math.Min(left, MAX_STEP_SEC);
				float acc = -g / length * (float)Math.Sin(hair.angle - tilt) - ax / length * (float)Math.Cos(hair.angle) - damping * hair.velocity;
				hair.velocity += acc * h;
				hair.angle += hair.velocity * h;
			}
		}
	}
}

// A small working replacement for the GoKit tween library, written here from the game's calls; it
// is not GoKit. A tween moves named float properties of its target over time, after its delay and
// with its ease; chains run their items one after the other, flows run each from its start time.
// Everything moves on once a frame, with the frame's time, from the engine stand-in's loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType {
	Linear,
	QuadIn,
	QuadOut,
	QuadInOut
}

public class GoTweenConfig {
	internal class Property {
		public string name;
		public float endValue;
		public bool isRelative;
	}

	internal List<Property> properties = new List<Property>();
	internal float delay;
	internal int iterations = 1;
	internal GoEaseType easeType = GoEaseType.Linear;
	internal Action<AbstractGoTween> onBeginHandler;
	public Action<AbstractGoTween> onCompleteHandler;

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) {
		Property property = new Property();
		property.name = propertyName;
		property.endValue = endValue;
		property.isRelative = isRelative;
		properties.Add(property);
		return this;
	}

	public GoTweenConfig setDelay(float seconds) {
		delay = seconds;
		return this;
	}

	/// <summary>-1 repeats for ever.</summary>
	public GoTweenConfig setIterations(int iterations) {
		this.iterations = iterations;
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType) {
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig onBegin(Action<AbstractGoTween> onBegin) {
		onBeginHandler = onBegin;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) {
		onCompleteHandler = onComplete;
		return this;
	}
}

public abstract class AbstractGoTween {
	protected Action<AbstractGoTween> _onBegin;
	protected Action<AbstractGoTween> _onComplete;
	bool _begun;
	internal bool isComplete;
	internal bool isPaused;

	public void setOnBeginHandler(Action<AbstractGoTween> onBegin) {
		_onBegin = onBegin;
	}

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) {
		_onComplete = onComplete;
	}

	public virtual void play() {
		isPaused = false;
		Go.Add(this);
	}

	public virtual void pause() {
		isPaused = true;
	}

	public void restart(bool skipDelay) {
		Reset(skipDelay);
		play();
	}

	/// <summary>Stops it for good; its complete handler does not run.</summary>
	public virtual void destroy() {
		Go.Remove(this);
	}

	/// <summary>Moves it on; the time left over once it has ended, or -1 while it runs.</summary>
	internal float Advance(float seconds) {
		float left = Step(seconds);
		if (left >= 0) {
			isComplete = true;
			if (_onComplete != null) {
				_onComplete(this);
			}
		}
		return left;
	}

	protected void Begin() {
		if (!_begun) {
			_begun = true;
			if (_onBegin != null) {
				_onBegin(this);
			}
		}
	}

	internal virtual void Reset(bool skipDelay) {
		_begun = false;
		isComplete = false;
	}

	internal abstract float Step(float seconds);
}

public sealed class GoTween : AbstractGoTween {
	object _target;
	float _duration;
	float _delay;
	int _iterations;
	GoEaseType _easeType;
	float _elapsed;
	List<PropertyInfo> _properties = new List<PropertyInfo>();
	List<GoTweenConfig.Property> _ends;
	float[] _startValues;

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null) {
		_target = target;
		_duration = duration;
		_delay = config.delay;
		_iterations = config.iterations;
		_easeType = config.easeType;
		_ends = new List<GoTweenConfig.Property>(config.properties);
		_onBegin = config.onBeginHandler;
		_onComplete = onComplete ?? config.onCompleteHandler;
		foreach (GoTweenConfig.Property end in _ends) {
			_properties.Add(FindProperty(target.GetType(), end.name));
		}
	}

	static PropertyInfo FindProperty(Type type, string name) {
		for (Type declaring = type; declaring != null; declaring = declaring.BaseType) {
			PropertyInfo property = declaring.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (property != null && property.CanWrite && property.PropertyType == typeof(float)) {
				return property;
			}
		}
		throw new ArgumentException(type.Name + " has no float property " + name + " to tween");
	}

	internal override void Reset(bool skipDelay) {
		base.Reset(skipDelay);
		_elapsed = skipDelay ? _delay : 0;
	}

	internal override float Step(float seconds) {
		_elapsed += seconds;
		if (_elapsed < _delay) {
			return -1;
		}
		if (_startValues == null || _elapsed - seconds <= _delay) {
			_startValues = new float[_properties.Count];
			for (int i = 0; i < _properties.Count; i++) {
				_startValues[i] = (float)_properties[i].GetValue(_target);
			}
		}
		Begin();
		float active = _elapsed - _delay;
		if (_iterations > 0 && active >= _duration * _iterations) {
			Apply(1);
			return active - _duration * _iterations;
		}
		Apply(Ease((active % _duration) / _duration));
		return -1;
	}

	void Apply(float progress) {
		for (int i = 0; i < _properties.Count; i++) {
			float end = _ends[i].isRelative ? _startValues[i] + _ends[i].endValue : _ends[i].endValue;
			_properties[i].SetValue(_target, _startValues[i] + (end - _startValues[i]) * progress);
		}
	}

	float Ease(float t) {
		switch (_easeType) {
		case GoEaseType.QuadIn:
			return t * t;
		case GoEaseType.QuadOut:
			return -t * (t - 2);
		case GoEaseType.QuadInOut:
			return t < 0.5f ? 2 * t * t : -2 * t * t + 4 * t - 1;
		default:
			return t;
		}
	}
}

public abstract class AbstractGoTweenCollection : AbstractGoTween {
	protected List<AbstractGoTween> _items = new List<AbstractGoTween>();

	internal override void Reset(bool skipDelay) {
		base.Reset(skipDelay);
		foreach (AbstractGoTween item in _items) {
			item.Reset(false);
		}
	}
}

public sealed class GoTweenChain : AbstractGoTweenCollection {
	int _index;

	/// <summary>A pause of its own length in a chain.</summary>
	sealed class GoDelay : AbstractGoTween {
		float _delay;
		float _elapsed;

		public GoDelay(float delay) {
			_delay = delay;
		}

		internal override void Reset(bool skipDelay) {
			base.Reset(skipDelay);
			_elapsed = 0;
		}

		internal override float Step(float seconds) {
			_elapsed += seconds;
			return _elapsed >= _delay ? _elapsed - _delay : -1;
		}
	}

	public GoTweenChain append(AbstractGoTween tween) {
		_items.Add(tween);
		return this;
	}

	public GoTweenChain appendDelay(float delay) {
		return append(new GoDelay(delay));
	}

	internal override void Reset(bool skipDelay) {
		base.Reset(skipDelay);
		_index = 0;
	}

	internal override float Step(float seconds) {
		Begin();
		while (_index < _items.Count) {
			seconds = _items[_index].Advance(seconds);
			if (seconds < 0) {
				return -1;
			}
			_index++;
		}
		return seconds;
	}
}

public sealed class GoTweenFlow : AbstractGoTweenCollection {
	List<float> _startTimes = new List<float>();
	float _elapsed;

	public GoTweenFlow insert(float startTime, AbstractGoTween tween) {
		_items.Add(tween);
		_startTimes.Add(startTime);
		return this;
	}

	internal override void Reset(bool skipDelay) {
		base.Reset(skipDelay);
		_elapsed = 0;
	}

	internal override float Step(float seconds) {
		Begin();
		_elapsed += seconds;
		float left = seconds;
		bool running = false;
		for (int i = 0; i < _items.Count; i++) {
			if (_items[i].isComplete) {
				continue;
			}
			if (_elapsed < _startTimes[i]) {
				running = true;
				continue;
			}
			float itemLeft = _items[i].Advance(Math.Min(seconds, _elapsed - _startTimes[i]));
			if (itemLeft < 0) {
				running = true;
			}
			else {
				left = Math.Min(left, itemLeft);
			}
		}
		return running ? -1 : left;
	}
}

/// <summary>Runs the tweens that play, once a frame.</summary>
public class Go : MonoBehaviour {
	static Go _instance;
	static List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config) {
		GoTween tween = new GoTween(target, duration, config);
		tween.play();
		return tween;
	}

	internal static void Add(AbstractGoTween tween) {
		if (_instance == null) {
			_instance = new Go();
			Engine.Add(_instance);
		}
		if (!_tweens.Contains(tween)) {
			_tweens.Add(tween);
		}
	}

	internal static void Remove(AbstractGoTween tween) {
		_tweens.Remove(tween);
	}

	public void Update() {
		foreach (AbstractGoTween tween in _tweens.ToArray()) {
			if (!tween.isPaused && _tweens.Contains(tween) && tween.Advance(Time.deltaTime) >= 0 && tween.isComplete) {
				_tweens.Remove(tween);
			}
		}
	}

	void OnDestroy() {
		_instance = null;
		_tweens.Clear();
	}
}

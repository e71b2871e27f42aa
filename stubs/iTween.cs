// Stand-in for iTween: ValueTo only. A component on the target moves a number from "from" to "to"
// over "time" seconds and sends each value, as a float, to the "onupdate" method; the last value
// is exactly "to", then it removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private float _from, _to, _time, _elapsed;
	private string _onUpdate;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (var i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		var tween = target.AddComponent<iTween>();
		tween._from = Convert.ToSingle(args["from"]);
		tween._to = Convert.ToSingle(args["to"]);
		tween._time = Convert.ToSingle(args["time"]);
		tween._onUpdate = (string)args["onupdate"];
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		var done = _elapsed >= _time;
		gameObject.SendMessage(_onUpdate, done ? _to : _from + (_to - _from) * _elapsed / _time);
		if (done)
		{
			Destroy(this);
		}
	}
}

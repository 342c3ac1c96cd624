// Stand-in for the device side of the plug-ins: native callbacks that arrive on a later frame, and
// full-screen ads / Java activities that cover the app (OnApplicationPause true, then false).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace StandIns
{
	/// <summary>How long a full-screen ad or plug-in activity covers the app (simulated seconds).</summary>
	public static class FullScreen
	{
		public const float Seconds = 6f;

		/// <summary>Next frame: the app pauses and onOpened runs; after seconds: onClosed runs, then the app resumes.</summary>
		internal static void Show(Action onOpened, Action onClosed, float seconds)
		{
			Callbacks.Later(0f, delegate { Engine.Pause(true); if (onOpened != null) onOpened(); });
			Callbacks.Later(seconds, delegate { if (onClosed != null) onClosed(); Engine.Pause(false); });
		}

		internal static void Show(Action onOpened, Action onClosed) { Show(onOpened, onClosed, Seconds); }
	}

	/// <summary>Runs queued plug-in callbacks from a kept object's Update (the engine's message pump).</summary>
	public class Callbacks : MonoBehaviour
	{
		class Queued { public int frame; public float time; public Action action; }

		static Callbacks runner;
		readonly List<Queued> queue = new List<Queued>();

		/// <summary>Runs action on a later frame, once seconds of game time have passed.</summary>
		internal static void Later(float seconds, Action action)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("Plug-in callbacks");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<Callbacks>();
			}
			runner.queue.Add(new Queued { frame = Time.frameCount, time = Time.time + seconds, action = action });
		}

		void Update()
		{
			for (int i = 0; i < queue.Count; i++)
			{
				Queued item = queue[i];
				if (item.frame < Time.frameCount && item.time <= Time.time)
				{
					queue.RemoveAt(i);
					i--;
					item.action();
				}
			}
		}

		/// <summary>Invokes each subscriber of d, skipping those whose object was destroyed.</summary>
		internal static void Fire(Delegate d, params object[] args)
		{
			if (d == null) return;
			foreach (Delegate one in d.GetInvocationList())
			{
				UnityEngine.Object target = one.Target as UnityEngine.Object;
				if (one.Target is UnityEngine.Object && target == null) continue;
				try { one.DynamicInvoke(args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}
	}
}

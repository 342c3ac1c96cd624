// Stand-in for the outside asset ScoreFlash (on-screen flash messages): keeps each pushed message a few seconds; the host's `show` prints them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScoreFlash
{
	static ScoreFlash instance;
	public static ScoreFlash Instance { get { return instance ?? (instance = new ScoreFlash()); } }

	/// <summary>How long a message stays on screen, in seconds.</summary>
	public const float SecondsShown = 3f;
	readonly List<KeyValuePair<float, string>> pushed = new List<KeyValuePair<float, string>>();

	public void PushLocal(string message)
	{
		pushed.Add(new KeyValuePair<float, string>(Time.time, message));
	}

	/// <summary>The messages on screen now.</summary>
	public static List<string> Messages
	{
		get
		{
			Instance.pushed.RemoveAll(m => m.Key + SecondsShown < Time.time || m.Key > Time.time);
			return Instance.pushed.Select(m => m.Value).ToList();
		}
	}
}

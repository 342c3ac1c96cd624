using System.Collections;
using System.Diagnostics;
using UnityEngine;

namespace QualatraWeb
{
	/// <summary>
	/// Web helper of the ad scripts: each read of <see cref="Instance"/> makes a new helper on an
	/// object of its own, so requests run side by side. A retrieve call posts the form and sets
	/// <see cref="status"/> when done: on success <see cref="error"/> is null and the result is
	/// set; on failure or time-out <see cref="error"/> holds the reason and the network counts
	/// as offline for a while (<see cref="KCNetwork.KCOffline"/>).
	/// </summary>
	public class KCWeb : MonoBehaviour
	{
		public bool status = false;          //!< true once the request has ended (either way)
		public string error = null;          //!< null on success, else why it failed
		public string textResult;            //!< the answer as text
		public Texture2D imageResult;        //!< the answer as image (retrieveImage)
		public byte[] bytesResult;           //!< the answer's bytes
		public string filename;              //!< the answer's file name without extension

		/// <summary>A new helper on a new object (call destroyInstance when done).</summary>
		public static KCWeb Instance
		{
			get
			{
				return new GameObject("KCWeb").AddComponent<KCWeb>();
			}
		}

		public void retrieveText(string url, WWWForm form, float noAnswerSeconds, float timeoutSeconds, bool keepAcrossScenes = false)
		{
			Begin(url, form, noAnswerSeconds, timeoutSeconds, keepAcrossScenes, false);
		}

		public void retrieveImage(string url, WWWForm form, float noAnswerSeconds, float timeoutSeconds, bool keepAcrossScenes = false)
		{
			Begin(url, form, noAnswerSeconds, timeoutSeconds, keepAcrossScenes, true);
		}

		public void retrieveBinary(string url, WWWForm form, float noAnswerSeconds, float timeoutSeconds, bool keepAcrossScenes = false)
		{
			Begin(url, form, noAnswerSeconds, timeoutSeconds, keepAcrossScenes, false);
		}

		/// <summary>Removes the helper and its object.</summary>
		public void destroyInstance()
		{
			Destroy(gameObject);
		}

		void Begin(string url, WWWForm form, float noAnswerSeconds, float timeoutSeconds, bool keep, bool image)
		{
			status = false;
			error = null;
			textResult = null;
			imageResult = null;
			bytesResult = null;
			filename = null;
			if (keep) DontDestroyOnLoad(gameObject);
			StartCoroutine(Retrieve(url, form, noAnswerSeconds, timeoutSeconds, image));
		}

		IEnumerator Retrieve(string url, WWWForm form, float noAnswerSeconds, float timeoutSeconds, bool image)
		{
			WWW www = new WWW(url, form);
			StartCoroutine(Watch(www, url, noAnswerSeconds, timeoutSeconds));
			yield return www;
			if (status) yield break;   // the watch gave up on it first
			if (!string.IsNullOrEmpty(www.error))
			{
				Fail(www.error);
				yield break;
			}
			bytesResult = www.bytes;
			textResult = www.text;
			filename = FileNameOf(www, url);
			if (image)
			{
				imageResult = new Texture2D(2, 2);
				if (!imageResult.LoadImage(bytesResult))
				{
					imageResult = null;
					Fail("no image: " + url);
					yield break;
				}
				imageResult.name = filename;
			}
			status = true;
		}

		/// <summary>
		/// Gives up on the request when no answer has begun after noAnswerSeconds, or it has not
		/// ended after timeoutSeconds. HTTP runs in real time, so the limits are wall-clock time.
		/// </summary>
		IEnumerator Watch(WWW www, string url, float noAnswerSeconds, float timeoutSeconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!www.isDone && !status)
			{
				double elapsed = clock.Elapsed.TotalSeconds;
				if (elapsed >= timeoutSeconds || (elapsed >= noAnswerSeconds && www.responseHeaders.Count == 0))
				{
					Fail("time-out after " + (elapsed >= timeoutSeconds ? timeoutSeconds : noAnswerSeconds) + " s: " + url);
					www.Dispose();
					yield break;
				}
				yield return null;
			}
		}

		void Fail(string why)
		{
			error = why;
			KCNetwork.KCOffline();
			status = true;
		}

		/// <summary>The name in Content-Disposition, else the URL's last segment, without extension.</summary>
		static string FileNameOf(WWW www, string url)
		{
			// The engine gives the header names in upper case.
			string name = null, disposition;
			if (www.responseHeaders.TryGetValue("CONTENT-DISPOSITION", out disposition) && disposition.Contains("filename="))
			{
				name = disposition.Substring(disposition.IndexOf("filename=") + 9).Split(';')[0].Trim().Trim('"');
			}
			if (string.IsNullOrEmpty(name))
			{
				name = url.Split('?')[0];
				name = name.Substring(name.LastIndexOf('/') + 1);
			}
			int dot = name.LastIndexOf('.');
			if (dot > 0) name = name.Substring(0, dot);
			return name;
		}
	}
}

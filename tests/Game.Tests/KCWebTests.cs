/*
 * These tests run the web helper KCWeb against the in-process ad server and check its text, bytes,
 * image and filename results, its error, and KCNetwork's online state. xUnit builds a new instance
 * for each test. The constructor starts the server and resets the engine, and Dispose stops the
 * server and puts the network back online, so no test inherits an offline state. Fetch starts one
 * request of the given kind and waits until status turns true. The timeout tests swap the proxy
 * for a listener that never answers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using QualatraWeb;
using UnityEngine;
using Xunit;

/// <summary>
/// The web helper every ad script uses: results, file names, and failures and time-outs that
/// put the network offline. The stand-in ad server runs in-process behind HTTP_PROXY.
/// </summary>
public class KCWebTests : IDisposable
{
	const string Host = "http://tetriscolor.android.adserver.example/android/ad/";
	readonly AdServer.Server server;

	public KCWebTests()
	{
		server = PreAdTests.ServeAds();
		Engine.Reset();
	}

	public void Dispose()
	{
		PreAdTests.StopAds(server);
		PreAdTests.Online();
	}

	/// <summary>
	/// Any kind other than image or binary is sent as text. The two limits default to 2 s for an
	/// answer to begin and 7 s for it to end.
	/// </summary>
	static KCWeb Fetch(string kind, string url, float noAnswer = 2f, float timeout = 7f)
	{
		WWWForm form = new WWWForm();
		form.AddField("pl", "y");
		KCWeb web = KCWeb.Instance;
		if (kind == "image") web.retrieveImage(url, form, noAnswer, timeout);
		else if (kind == "binary") web.retrieveBinary(url, form, noAnswer, timeout);
		else web.retrieveText(url, form, noAnswer, timeout);
		// Status turning true only means the request has ended. Success or failure is read
		// afterwards from error and the results.
		Assert.True(PreAdTests.Until(() => web.status, 2000), "request ended");
		return web;
	}

	[Fact]
	public void Text_Success_NameFromTheUrlsLastSegment_StaysOnline()
	{
		KCWeb web = Fetch("text", Host + "pread/redirect.pl?pread_7");
		Assert.Null(web.error);
		Assert.Equal("http://store.apps.example/details/?id=pread_7&from=", web.textResult);
		// The name comes from the last URL segment without its query or extension:
		// "redirect.pl?pread_7" gives "redirect".
		Assert.Equal("redirect", web.filename);
		Assert.True(KCNetwork.KCOnline());
	}

	[Theory]
	[InlineData("image")]
	[InlineData("binary")]
	public void ImageAndBinary_NameFromContentDisposition(string kind)
	{
		KCWeb web = Fetch(kind, Host + "pread/pread.pl");
		Assert.Null(web.error);
		Assert.StartsWith("pread_", web.filename);
		// These are the first four bytes of the PNG signature, so both kinds return the raw file.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, web.bytesResult[..4]);
		if (kind == "image") Assert.Equal(new[] { 480, 800 }, new[] { web.imageResult.width, web.imageResult.height });
	}

	[Theory]
	[InlineData("text", "pread/nothing.pl")]       // the server's 404
	[InlineData("image", "pread/unity_ad.pl")]     // an answer that is no image
	public void Failure_SetsError_AndGoesOffline(string kind, string path)
	{
		KCWeb web = Fetch(kind, Host + path);
		Assert.NotNull(web.error);
		Assert.Null(web.imageResult);
		Assert.False(KCNetwork.KCOnline());
		// Going offline is not permanent: 31 s of engine time later, KCOnline reports true again.
		Engine.Wait(31f);
		Assert.True(KCNetwork.KCOnline());
	}

	[Theory]
	[InlineData(0.3f, 30f)]   // no answer begun in time
	[InlineData(30f, 0.3f)]   // not ended in time
	public void NoAnswer_TimesOut_AndGoesOffline(float noAnswer, float timeout)
	{
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		// Port 0 lets the system pick a free port. The listener is started but never accepts or
		// replies, so no answer ever begins.
		PreAdTests.UseProxy(((IPEndPoint)silent.LocalEndpoint).Port);
		try
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			KCWeb web = Fetch("text", Host + "pread/unity_ad.pl", noAnswer, timeout);
			Assert.Contains("time-out", web.error);
			// Only the shorter limit of 0.3 s may fire. An elapsed time under 5 s shows that the
			// 30 s limit was not waited out.
			Assert.InRange(clock.Elapsed.TotalSeconds, 0.25, 5);
			Assert.False(KCNetwork.KCOnline());
		}
		finally { silent.Stop(); }
	}

	[Fact]
	public void EachInstanceIsItsOwn_KeptAcrossScenesOnlyWhenAsked_DestroyRemovesIt()
	{
		Engine.RegisterScene(0, "Empty", () => { });
		// Each read of Instance makes a new object, which NotSame confirms.
		KCWeb kept = KCWeb.Instance, dropped = KCWeb.Instance;
		Assert.NotSame(kept, dropped);
		// The extra true argument keeps this request's object across the level load below. The
		// other object is destroyed, and Unity-style equality then reports it as null.
		kept.retrieveText(Host + "pread/a.pl", new WWWForm(), 2f, 7f, true);
		dropped.retrieveText(Host + "pread/a.pl", new WWWForm(), 2f, 7f);
		Application.LoadLevel(0);
		Assert.True(PreAdTests.Until(() => kept.status, 2000));
		Assert.Equal("ok", kept.textResult);
		Assert.True(dropped == null);
		kept.destroyInstance();
		// destroyInstance takes effect only after a frame, so kept is checked after Engine.Frame.
		Engine.Frame();
		Assert.True(kept == null);
	}
}

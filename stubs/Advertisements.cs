// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad network. It is ready once
// initialized; an ad shows until the host gives the viewer's result with finish, which then calls
// the result callback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized;
		static ShowOptions showing;

		public static bool isShowing => showing != null;
		public static void Initialize(string gameId, bool testMode) => initialized = true;
		public static bool IsReady(string placementId) => initialized && !isShowing;
		public static void Show(string placementId, ShowOptions showOptions) => showing = showOptions;

		/// <summary>The viewer's result: ends the ad and calls its callback.</summary>
		public static void finish(ShowResult result)
		{
			ShowOptions options = showing;
			showing = null;
			options?.resultCallback?.Invoke(result);
		}
	}
}

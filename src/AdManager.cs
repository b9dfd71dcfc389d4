/*
 * Shows Unity Ads videos and pays points through an IntEvent that the caller passes in, keeping
 * one instance alive across scene loads. The first Awake initializes ads and loads a daily view
 * counter from PlayerPrefs. The counter is stored as day text plus ':' plus the count, and it
 * resets to 0 when the stored day is not today. ShowAd remembers the callback and shows an ad if
 * one is ready. The result callback then saves the raised count and pays 100 for a finished view
 * or 50 for a skipped one, dropping to 50 and 10 once today's count reaches 5.
 */
using GlobalFunction;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{

	// For singleton mplementation
	static AdManager mInstance = null;
	private float timecallshowinter;
	/// <summary>
	/// Views counted today, restored in Awake and raised on every finished or skipped result.
	/// </summary>
	private int numbercalladsunity;

	/// <summary>
	/// Set by the latest ShowAd call, so a result always pays whichever caller asked last.
	/// </summary>
	private IntEvent onSuccessEvent;

	string gameID = "YOUR_UNITY_ADS_GAME_ID";

	public static AdManager Instance
	{
		get
		{
			// Lazy scene lookup lets callers reach the instance even before its Awake has run.
			if (mInstance == null)
			{
				mInstance = FindObjectOfType<AdManager>();
			}
			return mInstance;
		}
	}

	// To make the object never die
	void Awake()
	{
		// A later copy destroys itself, so only the first instance survives scene loads.
		if (mInstance && mInstance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			mInstance = this;
			Advertisement.Initialize(gameID, false);
			string strCalladunity = PlayerPrefs.GetString("adsunity", string.Empty);
			if (strCalladunity.Equals(string.Empty))
			{
				numbercalladsunity = 0;
				// Day text is year, month and day joined without separators, then ':' and the
				// count.
				string timecall = System.DateTime.Now.Year + string.Empty + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + ":" + 0;
				PlayerPrefs.SetString("adsunity", timecall);
			}
			else
			{
				string d = System.DateTime.Now.Year + string.Empty + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00");
				// A matching day keeps the saved count, and any other day starts again from 0.
				if (d.Equals(strCalladunity.Split(':')[0]))
				{
					numbercalladsunity = int.Parse(strCalladunity.Split(':')[1]);
				}
				else
				{
					numbercalladsunity = 0;
					string ctimecall = System.DateTime.Now.Year + string.Empty + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + ":" + 0;
					PlayerPrefs.SetString("adsunity", ctimecall);
				}
			}
			DontDestroyOnLoad(gameObject);
		}
	}

	public void ShowAd(IntEvent onSuccessEvent, string zone = "")
	{
		this.onSuccessEvent = onSuccessEvent;

		// An empty zone becomes null so Advertisement falls back to its default placement.
		if (string.Equals(zone, string.Empty))
		{
			zone = null;
		}
		ShowOptions obj = new ShowOptions();
		obj.resultCallback = AdCallbackhandler;
		// When no ad is ready nothing is shown and the callback never fires.
		if (Advertisement.IsReady(zone))
		{
			Advertisement.Show(zone, obj);
			StartCoroutine(WaitForAd());
		}
	}
	void AdCallbackhandler(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				Debug.Log("Unity Ads Finished");
				numbercalladsunity++;
				string timecall = System.DateTime.Now.Year + string.Empty + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + ":" + numbercalladsunity;
				PlayerPrefs.SetString("adsunity", timecall);
				// Example: the fifth finished view today brings the count to 5, so it pays 50
				// instead of 100.
				int pointadd = 100;
				if (FindObjectOfType<AdManager>().numbercalladsunity >= 5)
				{
					pointadd = 50;
				}
				onSuccessEvent.Invoke(pointadd);
				break;
			case ShowResult.Skipped:
				numbercalladsunity++;
				string sstrnumbercalladsunity = System.DateTime.Now.Year + string.Empty + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + ":" + numbercalladsunity;
				PlayerPrefs.SetString("adsunity", sstrnumbercalladsunity);
				int sadpoint = 50;
				if (FindObjectOfType<AdManager>().numbercalladsunity >= 5)
				{
					sadpoint = 10;
				}
				onSuccessEvent.Invoke(sadpoint);
				break;
			// A failed show neither counts nor invokes the callback.
			case ShowResult.Failed:
				Debug.Log("I swear this has never happened to me before");
				break;
		}
	}

	/// <summary>
	/// Sets timeScale to 0 until Advertisement stops showing, then restores the scale it saved.
	/// </summary>
	IEnumerator WaitForAd()
	{
		float currentTimeScale = Time.timeScale;
		Time.timeScale = 0f;

		yield return null;
		while (Advertisement.isShowing) yield return null;

		Time.timeScale = currentTimeScale;
	}

}

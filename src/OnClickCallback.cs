/*
 * Starts an in-app purchase from callback parameters named skuid, rewards and mutexes, and
 * registers a handler for that sku before calling Purchase. The handler grants each reward, either
 * coins or a theme. It then appends the mutex strings to the comma-separated activity_mutexs
 * preference, which Prechecker.ActivityMutexAvailable reads.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class OnClickCallback : GenericCallback {

	public OnClickCallback () {
	}

	public void OnClickIap()
	{
		string skuid = string.Empty;
		string[] mutexes = null;
		JSONArray rewardsJson = JSON.Parse("[]").AsArray;
		for (int i=0; i<parameters.Length; i++)
		{
			if (parameters[i].name == "skuid")
			{
				skuid = StringUtils.RetrieveString(parameters[i].value);
			}
			else if (parameters[i].name == "rewards")
			{
				string json = StringUtils.RetrieveString(parameters[i].value);
				rewardsJson = JSON.Parse(json).AsArray;

			}
			else if (parameters[i].name == "mutexes")
			{
				string json = StringUtils.RetrieveString(parameters[i].value);
				JSONArray mutexArray = JSON.Parse(json).AsArray;
				mutexes = new string[mutexArray.Count];
				for (int j=0; j<mutexArray.Count; j++)
				{
					mutexes[j] = mutexArray[j].Value;
				}
			}
		}

		if (mutexes == null)
		{
			// Without a mutexes parameter, the sku itself is recorded as the only mutex.
			mutexes = new string[]{skuid};
		}

		Action<string> iapCallback = delegate(string s) {
			for (int i=0; i<rewardsJson.Count; i++)
			{
				JSONClass rewardJson = rewardsJson[i].AsObject;
				string category = rewardJson["category"];
				print("category = " + category);
				if (category == "coin")
				{
					int count = rewardJson["count"].AsInt;
					ResourceController.GetInstance().GainCoins(count, true, 1);
					print("coin ++ " + count);
				}
				else if (category == "theme")
				{
					int themeId = rewardJson["id"].AsInt;
					OwnedItems.GetInstance().SetOwnedCount(themeId, 1);
					OwnedItems.GetInstance().OutputToPrefs();
					print("item ++ " + themeId);
				}
			}

			string totalMutexes = Prefs.Instance.GetString("activity_mutexs");
			for (int i=0; i<mutexes.Length; i++)
			{
				if (totalMutexes == string.Empty)
				{
					totalMutexes = mutexes[i];
				}
				else
				{
					// Builds a comma-separated list: stored "a" plus mutexes b and c becomes
					// "a,b,c", and entries already present are appended again.
					totalMutexes += ',' + mutexes[i];
				}
			}
			Prefs.Instance.SetString("activity_mutexs", totalMutexes);
			Prefs.Instance.Save();
		};

		// Registered before Purchase so the handler is in place when the result arrives.
		IapManager.AddHandle(skuid, iapCallback);
		IapManager.Purchase(skuid);
		print("OnClickIap skuid = " + skuid + " rewards = " + rewardsJson.ToString());
	}
}

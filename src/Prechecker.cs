/*
 * Evaluates a named boolean check from JSON that holds function and params fields. RunCheck
 * dispatches on the name. Any name starting with Not runs the rest of the name and negates the
 * result, and unknown names give false.
 */
using System;
using SimpleJSON;

public class Prechecker {

	public Prechecker ()
	{
	}

	public static bool RunCheck(JSONNode precheckJson)
	{
		string function = precheckJson["function"];
		JSONNode parameters = precheckJson["params"];
		return RunCheck(function, parameters);
	}

	public static bool RunCheck(string function, JSONNode parameters)
	{
		if (function == "ItemsNotBought")
		{
			return ItemsNotBought(parameters);
		}
		else if (function == "AlwaysTrue")
		{
			return AlwaysTrue(parameters);
		}
		else if (function == "ActivityMutexAvailable")
		{
			return ActivityMutexAvailable(parameters);
		}
		else if (function.IndexOf("Not") == 0)
		{
			// This is recursive, so "NotNotAlwaysTrue" is true, and "NotFoo" for an unknown Foo is
			// also true.
			return !RunCheck(function.Substring("Not".Length), parameters);
		}
		return false;
	}

	public static bool ItemsNotBought(JSONNode parameters)
	{
		bool result = true;
		JSONArray itemArray = parameters["items"].AsArray;
		// Stops at the first theme item with a nonzero owned count; other categories are ignored,
		// and an empty list gives true.
		for (int i = 0; result && i < itemArray.Count; i++)
		{
			JSONClass itemObject = itemArray[i].AsObject;
			string category = itemObject["category"];
			if (category == "theme")
			{
				result = OwnedItems.GetInstance().GetOwnedCount(itemObject["id"].AsInt) == 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Params must be an array of mutex strings. Any one that is a whole entry of the stored
	/// comma-separated list gives false, and an empty array gives true.
	/// </summary>
	public static bool ActivityMutexAvailable(JSONNode parameters)
	{
		bool result = true;

		JSONArray mutexArray = parameters.AsArray;
		string mutexStrings = Prefs.Instance.GetString("activity_mutexs");
		for (int i = 0; result && i < mutexArray.Count; i++)
		{
			string mutexString = mutexArray[i];
			// With stored "a,b", param "b" gives false, while param "ab" gives true.
			result = Array.IndexOf(mutexStrings.Split(','), mutexString) < 0;
		}
		return result;
	}

	public static bool AlwaysTrue(JSONNode parameters)
	{
		return true;
	}
}

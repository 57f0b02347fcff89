using System.Collections;
using System.Collections.Generic;
using LitJson;

class WriteStore : IPersistentStore
{
	/// <summary>
	/// Every value is stored as a string, keeping the outer JSON a flat string map.
	/// </summary>
	IDictionary store = new Dictionary<string, object>();

	public void Convert<T>(string key, ref T data)
	{
		// Nested JSON has its double quotes swapped for single quotes so it fits as one string
		// value; ReadStore swaps them back. Apostrophes in its strings are escaped first so they
		// are not swapped too.
		store[key] = JsonMapper.ToJson(data).Replace("'", "\\u0027").Replace("\"", "'");
	}

	public void Convert(string key, ref int value)
	{
		store[key] = value.ToString();
	}

	public void Convert(string key, ref float value)
	{
		store[key] = value.ToString();
	}

	public void Convert(string key, ref bool flag)
	{
		store[key] = flag.ToString();
	}

	public void Convert(string key, ref string value)
	{
		store[key] = value;
	}

	public string WriteToString()
	{
		return JsonMapper.ToJson(store);
	}
}

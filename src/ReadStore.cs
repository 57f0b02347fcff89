/*
 * Reads the flat string-to-string JSON object written by WriteStore. Each Convert overload parses
 * the value stored under a key into its ref argument, leaving the argument untouched when the key
 * is absent so the caller's default survives.
 */
using System.Collections.Generic;
using LitJson;

class ReadStore : IPersistentStore
{
	Dictionary<string, string> m_store;

	public ReadStore(string json)
	{
		// A null result is replaced by an empty map, so every key then reads as absent.
		m_store = JsonMapper.ToObject<Dictionary<string, string>>(json);

		if (m_store == null)
		{
			m_store = new Dictionary<string, string>();
		}
	}

	public void Convert<T>(string key, ref T data)
	{
		if (m_store.ContainsKey(key))
		{
			// Reverses WriteStore's quote swap. WriteStore escaped the apostrophes of the value's
			// own strings, so only its swapped quotes change.
			data = JsonMapper.ToObject<T>(m_store[key].Replace("'", "\""));
		}
	}

	public void Convert(string key, ref int value)
	{
		if (m_store.ContainsKey(key))
		{
			// A value that is not an integer makes int.Parse throw a FormatException, which
			// reaches the caller.
			value = int.Parse(m_store[key]);
		}
	}

	public void Convert(string key, ref float value)
	{
		if (m_store.ContainsKey(key))
		{
			value = float.Parse(m_store[key]);
		}
	}

	public void Convert(string key, ref bool flag)
	{
		if (m_store.ContainsKey(key))
		{
			flag = bool.Parse(m_store[key]);
		}
	}

	public void Convert(string key, ref string value)
	{
		if (m_store.ContainsKey(key))
		{
			value = m_store[key];
		}
	}

	public bool HasKey(string key)
	{
		return m_store.ContainsKey(key);
	}
}

/// <summary>
/// One pass over a match's state: WriteStore reads the values into a save, ReadStore writes the
/// saved values back into them.
/// </summary>
public interface IPersistentStore
{
	void Convert<T>(string key, ref T data);
	void Convert(string key, ref int value);
	void Convert(string key, ref float value);
	void Convert(string key, ref bool flag);
	void Convert(string key, ref string value);
}

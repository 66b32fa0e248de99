/// <summary>
/// Where the (encrypted) save string is kept. GetSave gives null or empty when there is none yet.
/// </summary>
public interface ISaveService
{
	string GetSave();
	void SetSave(string data);
}

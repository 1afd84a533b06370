// Stand-in for the ASE Facebook plugin binding and its ASE_Tools callback parser: it never connects, so nothing is ever
// published or shared (the freemium share gate stays closed). Requests are logged.
using UnityEngine;

public static class ASE_Facebook
{
	public enum FacebookEvent { FBEVENT_PUBLICATION_DID_SHARED }

	public static void Connect(string appId) { Debug.Log("ASE_Facebook.Connect " + appId + ": no connection available"); }

	// Native callbacks would be sent to this GameObject; none ever comes.
	public static void SetGameObjectName(string name) { }

	public static bool IsConnected() { return false; }

	public static void Publish(string name, string caption, string description, string url, string iconUrl)
	{
		Debug.Log("ASE_Facebook.Publish \"" + name + "\": not connected, nothing shared");
	}

	public static void Logout() { Debug.Log("ASE_Facebook.Logout"); }
}

public static class ASE_Tools
{
	// The plugin's callback data is "<event id>" or "<event id>|<payload>"; -1 when there is no id.
	public static int GetDataEvent(string data)
	{
		int id;
		string head = data == null ? "" : data.Split('|')[0];
		return int.TryParse(head, out id) ? id : -1;
	}
}

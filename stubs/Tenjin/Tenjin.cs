// Stand-in for Tenjin (Tenjin Unity SDK): one BaseTenjin per api key, a MonoBehaviour on its own GameObject kept across scene loads; its calls print one line each.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public abstract class BaseTenjin : MonoBehaviour
{
	public string apiKey;

	public abstract void Connect();
	public abstract void OptIn();
	public abstract void OptOut();
	public abstract void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature);
}

public static class Tenjin
{
	static readonly Dictionary<string, BaseTenjin> s_instances = new Dictionary<string, BaseTenjin>();

	static Tenjin() { Host.s_onReset += s_instances.Clear; }

	public static BaseTenjin getInstance(string apiKey)
	{
		string key = apiKey ?? "";
		if (!s_instances.TryGetValue(key, out BaseTenjin instance) || instance == null)
		{
			var go = new GameObject("Tenjin");
			Object.DontDestroyOnLoad(go);
			// This always attaches DebugTenjin, whatever the platform; the real SDK uses
			// DebugTenjin only in the editor and attaches a platform-specific implementation on
			// Android or iOS.
			instance = go.AddComponent<DebugTenjin>();
			instance.apiKey = key;
			s_instances[key] = instance;
		}
		return instance;
	}
}

/// <summary>The instance used off-device: prints each call.</summary>
public class DebugTenjin : BaseTenjin
{
	public override void Connect() => Host.Print("[Tenjin] Connect");
	public override void OptIn() => Host.Print("[Tenjin] OptIn");
	public override void OptOut() => Host.Print("[Tenjin] OptOut");

	public override void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature) =>
		Host.Print("[Tenjin] Transaction productId=" + productId + " currencyCode=" + currencyCode + " quantity=" + quantity
			+ " unitPrice=" + unitPrice.ToString(CultureInfo.InvariantCulture) + " transactionId=" + transactionId + " receipt=" + receipt + " signature=" + signature);
}

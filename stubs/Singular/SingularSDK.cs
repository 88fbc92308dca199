// Stand-in for the Singular attribution SDK (SingularSDK): nothing is sent; the calls are logged.
public static class SingularSDK
{
	public static void SetCustomUserId(string customUserId) { UnityEngine.Debug.Log("[SingularSDK] SetCustomUserId " + customUserId); }
	public static void Event(string name) { UnityEngine.Debug.Log("[SingularSDK] Event " + name); }
	public static void Event(string name, params object[] args) { UnityEngine.Debug.Log("[SingularSDK] Event " + name + " " + string.Join(",", args)); }
}

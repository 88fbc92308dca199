// Stand-in for the Singular attribution SDK (SingularSDK): analytics calls do nothing here.
public static class SingularSDK
{
	public static void SetCustomUserId(string customUserId) { }
	public static void Event(string name) { }
	public static void Event(string name, params object[] args) { }
}

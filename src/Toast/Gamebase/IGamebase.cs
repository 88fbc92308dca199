/*
 * Interfaces for Gamebase launching info, network state and analytics calls.
 */
namespace Toast.Gamebase
{
    public interface IGamebaseLaunching
    {
        GamebaseResponse.Launching.LaunchingInfo GetLaunchingInformations();
        int GetLaunchingStatus();
    }

    public interface IGamebaseNetwork
    {
        GamebaseNetworkType GetNetworkType();
        string GetNetworkTypeName();
        bool IsConnected();
        /// <summary>
        /// This overload of the bool check returns nothing, so its answer cannot come back from the
        /// call itself. The int handle is its only argument.
        /// </summary>
        void IsConnected(int handle);
    }

    public interface IGamebaseAnalytics
    {
        void SetGameUserData(GamebaseRequest.Analytics.GameUserData gameUserData);
        void TraceLevelUp(GamebaseRequest.Analytics.LevelUpData levelUpData);
    }
}

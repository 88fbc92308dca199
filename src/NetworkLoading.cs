using UnityEngine;
using System;

/// <summary>
/// 네트워킹을 하는 부분에서 명시적으로 표현하기 위한 클래스
/// </summary>
public class NetworkLoading : IDisposable
{
    /// <summary>
    /// Creating an instance starts the loading indicator right away. Use it in a using block so
    /// Dispose hides the indicator even if the request throws.
    /// </summary>
    public NetworkLoading()
    {
        Singleton<HSPController>.Instance.StartLoading();
    }

    /// <summary>
    /// Each call to Dispose calls FinishLoading again.
    /// </summary>
    public void Dispose()
    {
        Singleton<HSPController>.Instance.FinishLoading(false);
    }
}

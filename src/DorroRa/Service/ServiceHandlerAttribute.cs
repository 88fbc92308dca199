/*
 * Declares a method attribute naming a service handler with a priority and a loading flag, and
 * holds a static progress callback.
 */
using System;
using DorroRa;
using UnityEngine;

namespace DorroRa.Service
{
    /// <summary>
    /// AllowMultiple lets one method register under several service names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ServiceHandlerAttribute : Attribute
    {
        public ServiceHandlerAttribute(string serviceName, int priority = 0, bool showLoading= false)
        {
            ServiceName = serviceName;
            Priority = priority;
            ShowLoading = showLoading;
        }

        public string ServiceName { get; private set; }
        public int Priority { get; private set; }
        public bool ShowLoading { get; private set; }
    }

    public static class MPServiceCallback
    {
        public static Action<int, int, string> Progress;
    }
}

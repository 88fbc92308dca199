/*
 * Dispatches named service requests to handler methods found by reflection on an instance of T.
 * The constructor groups each public method by the service names in its ServiceHandler attributes
 * and sorts every group by ascending priority; Request then runs a group in that order, logs the
 * outcome and publishes it to observers of that name. Handlers receive the request JSON as their
 * only argument and must return Task<MPServiceResult>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UniRx;

namespace DorroRa.Service
{
    // MARK: Public classes

    public class MPService<T> : IMPService
        where T : class, new()
    {
        private T handlerInstance;
        /// <summary>
        /// Keyed by service name; a list is created only when its first handler is added, so no
        /// stored list is empty.
        /// </summary>
        private Dictionary<string, List<PriorityMethodInfo>> handlers;
        /// <summary>
        /// A hot subject: subscribers see only results published after they subscribe.
        /// </summary>
        private Subject<KeyValuePair<string, MPServiceResult>> requestSubject;

        public MPService()
        {
            this.handlerInstance = new T();

            this.handlers = new Dictionary<string, List<PriorityMethodInfo>>();
            // GetMethods without binding flags returns public methods only, so non-public handlers
            // are never registered; a method with several attributes is registered once per
            // attribute.
            var methods = typeof(T).GetMethods();
            foreach (var method in methods)
            {
                var attributes = method.GetCustomAttributes<ServiceHandlerAttribute>();
                foreach (var attr in attributes)
                {
                    List<PriorityMethodInfo> methodInfoList = null;
                    if (this.handlers.ContainsKey(attr.ServiceName))
                    {
                        methodInfoList = this.handlers[attr.ServiceName];
                    }
                    else
                    {
                        methodInfoList = new List<PriorityMethodInfo>();
                        this.handlers.Add(attr.ServiceName, methodInfoList);
                    }

                    methodInfoList.Add(new PriorityMethodInfo
                    {
                        Priority = attr.Priority,
                        Method = method,
                        ShowLoading = attr.ShowLoading
                    });
                }
            }

            var priorityComparer = new PriorityMethodInfoComparer();
            foreach (var methodInfoList in this.handlers.Values)
            {
                // List.Sort is not stable, so handlers with equal priority run in no guaranteed
                // order; lower numbers run first.
                methodInfoList.Sort(priorityComparer);
            }

            this.requestSubject = new Subject<KeyValuePair<string, MPServiceResult>>();
        }

        private class PriorityMethodInfoComparer : IComparer<PriorityMethodInfo>
        {
            public int Compare(PriorityMethodInfo x, PriorityMethodInfo y)
            {
                return x.Priority.CompareTo(y.Priority);
            }
        }

        // ReSharper disable once InconsistentNaming
        protected delegate Task<MPServiceResult> HandlerDelegate(string json);

        private struct PriorityMethodInfo
        {
            public int Priority { get; set; }
            public MethodInfo Method { get; set; }
            public bool ShowLoading { get; set; }
        }

        // MARK: Protected functions

        protected virtual async Task<MPServiceResult> InvokeHandler(string serviceName, string json)
        {
            if (this.handlers.ContainsKey(serviceName) == false)
            {
                // Unknown names fail at once without progress callbacks or loading.
                return MPServiceResult.Fail(MPServiceResultCode.NoHandler, 999);
            }

            var result = MPServiceResult.Success();
            var param = new object[] {json};
            var isLoadingStarted = false;
            var methodInfoList = this.handlers[serviceName];
            // Progress reports run from 0 up to the handler count; after a failure the last report
            // stops at the failing handler's index plus one.
            MPServiceCallback.Progress?.Invoke(0, methodInfoList.Count, serviceName);
            try
            {
                for (var i = 0; i < methodInfoList.Count; ++i)
                {
                    var methodInfo = methodInfoList[i];
                    // Loading starts at the first handler that asks for it and is not restarted
                    // for later ones, so one FinishLoading in finally balances it.
                    if (methodInfo.ShowLoading && isLoadingStarted == false)
                    {
                        HSPController.Instance.StartLoading();
                        isLoadingStarted = true;
                    }

                    // Each handler must return Task<MPServiceResult>; the cast throws otherwise, and
                    // an exception here still finishes loading before it propagates.
                    result = await (Task<MPServiceResult>) methodInfo.Method.Invoke(this.handlerInstance, param);
                    MPServiceCallback.Progress?.Invoke(i + 1, methodInfoList.Count, serviceName);

                    // The first failing result stops the group and is returned; when all succeed,
                    // the last handler's result is returned.
                    if (result.IsSuccess == false)
                    {
                        break;
                    }
                }
            }
            finally
            {
                if (isLoadingStarted)
                {
                    HSPController.Instance.FinishLoading(false);
                }
            }

            return result;
        }

        // MARK: Public functions

        public async virtual Task<MPServiceResult> Request(string serviceName, string contentsJson)
        {
            // If a handler throws, the exception passes through here, so nothing is logged or
            // published for that request.
            var ret = await this.InvokeHandler(serviceName, contentsJson);

            if (ret.IsSuccess)
            {
                Logger.Log($"<b>[{typeof(T).Name}] {serviceName} - <color=cyan>Succeeded</color></b>\n" +
                           $"{contentsJson} => <color=cyan>{ret.Contents}</color>");
            }
            else
            {
                Logger.Log($"<b>[{typeof(T).Name}] {serviceName} - <color=red>Failed : {ret.Code} </color></b>\n" +
                           $"{contentsJson} => <color=red>{ret.Contents}</color>");
            }

            // Published after logging, to every ObserveRequest subscriber for this name.
            this.requestSubject.OnNext(new KeyValuePair<string, MPServiceResult>(serviceName, ret));

            return ret;
        }

        public virtual IObservable<MPServiceResult> ObserveRequest(string serviceName)
        {
            // Observers receive only results of requests made under the given service name.
            return this.requestSubject
                .Where(pair => pair.Key == serviceName)
                .Select(pair => pair.Value);
        }
    }
}

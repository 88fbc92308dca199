/*
 * Turns the callback-based Gamebase SDK calls into awaitable tasks that resolve to a
 * GamebaseAsyncResult holding the SDK's response and error. Each asynchronous wrapper hands the
 * SDK a callback, waits for that callback to run, and returns the values it collected; most also
 * log the error code and message. Nothing is shared between calls. Two waiting styles are used.
 * Most top-level methods set a local flag that an awaited Unity WaitUntil checks, while AddMapping
 * by provider name and the nested Purchase, Push and Webview classes complete a
 * TaskCompletionSource. Whether Error can be null depends on the method, so callers should test it
 * before reading code.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Toast.Gamebase
{
    /// <summary>
    /// Holds only static members and no fields. Each call builds its own result object and
    /// completion signal, so several calls can be pending at once without touching each other's
    /// data.
    /// </summary>
    public class GamebaseAsync
    {
        /// <summary>
        /// A synchronous pass-through that returns whatever the SDK reports, with no waiting or
        /// logging.
        /// </summary>
        public static string GetLastLoggedInProvider()
        {
            return Gamebase.GetLastLoggedInProvider();
        }

        /// <summary>
        /// Uses the SDK's initialization without a caller-supplied configuration. The returned task
        /// completes only after the SDK invokes its callback, so if the callback never runs the
        /// task never completes.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Launching.LaunchingInfo>> Initialize()
        {
            Logger.Log("[GamebaseAsyncWrapper] Initialize gamebase SDK");

            // The callback sets this flag after filling Response and Error. Once the awaited
            // predicate sees true, both values are already in place.
            bool finished = false;
            GamebaseAsyncResult<GamebaseResponse.Launching.LaunchingInfo> result = new GamebaseAsyncResult<GamebaseResponse.Launching.LaunchingInfo>();
            Gamebase.Initialize((launchingInfo, error) =>
            {
                result.Response = launchingInfo;
                result.Error = error;
                finished = true;
            });

            // The lambda is checked until the callback has flipped the flag. Only then does
            // execution continue to the log line and the return.
            await new WaitUntil(() => finished);

            // When the SDK reports no error, both null-conditionals fall back to their defaults.
            // For example, a null Error logs code 0 and an empty message rather than throwing.
            Logger.Log(string.Format("[GamebaseAsyncWrapper] GamebaseSDK initialization finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            return result;
        }

        /// <summary>
        /// Follows the same flag-and-wait flow as the parameterless overload, but forwards the
        /// caller's configuration object to the SDK unchanged.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Launching.LaunchingInfo>> Initialize(GamebaseRequest.GamebaseConfiguration config)
        {
            Logger.Log("[GamebaseAsyncWrapper] Initialize gamebase SDK");

            bool finished = false;
            GamebaseAsyncResult<GamebaseResponse.Launching.LaunchingInfo> result = new GamebaseAsyncResult<GamebaseResponse.Launching.LaunchingInfo>();
            Gamebase.Initialize(config, (launchingInfo, error) =>
            {
                result.Response = launchingInfo;
                result.Error = error;
                finished = true;
            });

            await new WaitUntil(() => finished);

            Logger.Log(string.Format("[GamebaseAsyncWrapper] GamebaseSDK initialization finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            return result;
        }

        /// <summary>
        /// One method covers two SDK entry points, chosen by providerName. Because the default
        /// value is null, a bare Login() takes the last-logged-in-provider path.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>> Login(string providerName = null)
        {
            Logger.Log(string.Format("[GamebaseAsyncWrapper] Login with {0}", providerName));

            bool finished = false;
            GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken> result = new GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>();

            // IsNullOrEmpty treats null and "" alike, so Login() and Login("") both take this
            // branch. Any non-empty name, even one made only of spaces, goes to the named-provider
            // call instead.
            if (string.IsNullOrEmpty(providerName))
            {
                Gamebase.LoginForLastLoggedInProvider((authToken, error) =>
                {
                    result.Response = authToken;
                    result.Error = error;
                    finished = true;
                });
            }
            else
            {
                Gamebase.Login(providerName, (authToken, error) =>
                {
                    result.Response = authToken;
                    result.Error = error;
                    finished = true;
                });
            }

            await new WaitUntil(() => finished);
            Logger.Log(string.Format("[GamebaseAsyncWrapper] Login finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            return result;
        }

        /// <summary>
        /// Passes the credential dictionary to the SDK as is and collects the result with the same
        /// flag-and-wait steps as the provider-name overload.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>> Login(Dictionary<string, object> credentialInfo)
        {
            Logger.Log(string.Format("[GamebaseAsyncWrapper] Login with credentialInfo: {0}", credentialInfo));

            bool finished = false;
            GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken> result = new GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>();

            Gamebase.Login(credentialInfo, (authToken, error) =>
            {
                result.Response = authToken;
                result.Error = error;
                finished = true;
            });

            await new WaitUntil(() => finished);
            Logger.Log(string.Format("[GamebaseAsyncWrapper] Login finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            return result;
        }

        /// <summary>
        /// Unlike the single-argument overload, this one does not redirect a null or empty
        /// providerName to the last provider. The name is passed to the SDK exactly as given.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>> Login(string providerName, Dictionary<string, object> additionalInfo)
        {
            Logger.Log(string.Format("[GamebaseAsyncWrapper] Login with {0}: {1}", providerName, additionalInfo));

            bool finished = false;
            GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken> result = new GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>();

            Gamebase.Login(providerName, additionalInfo, (authToken, error) =>
            {
                result.Response = authToken;
                result.Error = error;
                finished = true;
            });

            await new WaitUntil(() => finished);
            Logger.Log(string.Format("[GamebaseAsyncWrapper] Login finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            return result;
        }

        /// <summary>
        /// Waits for the SDK's logout callback like the other wrappers, but the result carries no
        /// response body, only an error.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult> Logout()
        {
            Logger.Log("[GamebaseAsyncWrapper] Logout");

            bool finished = false;
            GamebaseAsyncResult result = new GamebaseAsyncResult();

            Gamebase.Logout(err =>
            {
                finished = true;
                result.Error = err;
            });

            await new WaitUntil(() => finished);
            Logger.Log(string.Format("[GamebaseAsyncWrapper] Logout finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            result.Error = new GamebaseError() { code = 0 };
            return result;
        }

        /// <summary>
        /// Unlike the other AddMapping overloads, this one waits on a TaskCompletionSource instead
        /// of a polled flag. The callback's SetResult completes the awaited task directly.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>> AddMapping(string providerName)
        {
            Logger.Log(string.Format("[GamebaseAsyncWrapper] AddMapping {0}", providerName));

            // SetResult may be called only once on this source. If the SDK invoked the callback a
            // second time, SetResult would throw InvalidOperationException inside that callback.
            System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>>
                taskCompletion = new System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>>();

            Gamebase.AddMapping(providerName, (authToken, error) =>
            {
                taskCompletion.SetResult(new GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>()
                {
                    Error = error,
                    Response = authToken
                });
            });

            GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken> result = await taskCompletion.Task;
            // Has the same effect as the ?? form used elsewhere: a null Error logs code 0 and an
            // empty message.
            Logger.Log(string.Format("[GamebaseAsyncWrapper] AddMapping finished ({0}): {1})",
                result.Error?.code != null ? result.Error.code : 0, result.Error?.message != null ? result.Error.message : string.Empty));
            return result;
        }

        /// <summary>
        /// Takes credentials instead of a provider name; collection and logging follow the same
        /// flag-and-wait steps as Login(credentialInfo).
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>> AddMapping(Dictionary<string, object> credentialInfo)
        {
            Logger.Log(string.Format("[GamebaseAsyncWrapper] AddMapping with credentialInfo: {0}", credentialInfo));

            bool finished = false;
            GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken> result = new GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>();

            Gamebase.AddMapping(credentialInfo, (authToken, error) =>
            {
                result.Response = authToken;
                result.Error = error;
                finished = true;
            });

            await new WaitUntil(() => finished);
            Logger.Log(string.Format("[GamebaseAsyncWrapper] AddMapping finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            return result;
        }

        /// <summary>
        /// Forwards providerName and additionalInfo unchanged. No empty-name check is made here, so
        /// an empty name reaches the SDK as is.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>> AddMapping(string providerName, Dictionary<string, object> additionalInfo)
        {
            Logger.Log(string.Format("[GamebaseAsyncWrapper] AddMapping {0}: {1}", providerName, additionalInfo));

            bool finished = false;
            GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken> result = new GamebaseAsyncResult<GamebaseResponse.Auth.AuthToken>();

            Gamebase.AddMapping(providerName, additionalInfo, (authToken, error) =>
            {
                result.Response = authToken;
                result.Error = error;
                finished = true;
            });

            await new WaitUntil(() => finished);
            Logger.Log(string.Format("[GamebaseAsyncWrapper] AddMapping finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            return result;
        }

        /// <summary>
        /// Returns a result that holds only Error. A null Error is left null, unlike in Withdraw
        /// and the Push wrappers, so callers must test for null before reading code.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult> RemoveMapping(string providerName)
        {
            Logger.Log(string.Format("[GamebaseAsyncWrapper] RemoveMapping {0}", providerName));

            bool finished = false;
            GamebaseAsyncResult result = new GamebaseAsyncResult();

            Gamebase.RemoveMapping(providerName, err =>
            {
                result.Error = err;
                finished = true;
            });

            await new WaitUntil(() => finished);

            Logger.Log(string.Format("[GamebaseAsyncWrapper] RemoveMapping finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            return result;
        }

        /// <summary>
        /// Deletes the account. The SDK error is returned as received; when none was reported the
        /// returned result holds code 0.
        /// </summary>
        public static async System.Threading.Tasks.Task<GamebaseAsyncResult> Withdraw()
        {
            Logger.Log("[GamebaseAsyncWrapper] Withdraw");

            bool finished = false;
            GamebaseAsyncResult result = new GamebaseAsyncResult();

            Gamebase.Withdraw(err =>
            {
                result.Error = err;
                finished = true;
            });

            // Logging happens before a null Error is replaced. The log therefore shows 0 both when
            // no error was reported and when the SDK's error carries code 0.
            await new WaitUntil(() => finished);
            Logger.Log(string.Format("[GamebaseAsyncWrapper] Withdraw finished ({0}): {1})",
                result.Error?.code ?? 0, result.Error?.message ?? string.Empty));
            result.Error = result.Error ?? new GamebaseError() { code = 0 };
            return result;
        }

        /// <summary>
        /// Every wrapper in this class uses TaskCompletionSource completion and passes the SDK's
        /// Error through unchanged, including null.
        /// </summary>
        public static class Purchase
        {
            /// <summary>
            /// Both SDK list sources fill the same result type. Callers cannot tell from the result
            /// which source answered, and the log line names RequestItemListPurchasable in both
            /// cases.
            /// </summary>
            public static async System.Threading.Tasks.Task<GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableItem>>> RequestItemListPurchasable(bool availableOnMarket)
            {
                Logger.Log("[GamebaseAsyncWrapper] RequestItemListPurchasable");

                System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableItem>>>
                    taskCompletion = new System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableItem>>>();

                // A true value calls RequestItemListPurchasable and false calls
                // RequestItemListAtIAPConsole. For example, RequestItemListPurchasable(false) is
                // answered by the IAP-console call.
                if (availableOnMarket)
                {
                    Gamebase.Purchase.RequestItemListPurchasable((itemList, error) =>
                    {
                        taskCompletion.SetResult(new GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableItem>>()
                        {
                            Response = itemList,
                            Error = error
                        });
                    });
                }
                else
                {
                    Gamebase.Purchase.RequestItemListAtIAPConsole((itemList, error) =>
                    {
                        taskCompletion.SetResult(new GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableItem>>()
                        {
                            Response = itemList,
                            Error = error
                        });
                    });
                }

                // The await resumes once the callback of whichever branch ran has called
                // SetResult. Only one branch runs, so the source is completed once per call as
                // long as the SDK calls back once.
                GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableItem>> result = await taskCompletion.Task;
                Logger.Log(string.Format("[GamebaseAsyncWrapper] RequestItemListPurchasable finished ({0}): {1})",
                    result.Error?.code != null ? result.Error.code : 0, result.Error?.message != null ? result.Error.message : string.Empty));
                return result;
            }

            /// <summary>
            /// Forwards itemSeq to the SDK as given, with no range check. The receipt and error
            /// come back exactly as the SDK supplied them.
            /// </summary>
            public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableReceipt>> RequestPurchase(long itemSeq)
            {
                Logger.Log(string.Format("[GamebaseAsyncWrapper] RequestPurchase: {0}", itemSeq));

                System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableReceipt>>
                    taskCompletion = new System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableReceipt>>();

                Gamebase.Purchase.RequestPurchase(itemSeq, (receipt, error) =>
                {
                    taskCompletion.SetResult(new GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableReceipt>()
                    {
                        Response = receipt,
                        Error = error
                    });
                });

                GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableReceipt> result = await taskCompletion.Task;
                Logger.Log(string.Format("[GamebaseAsyncWrapper] RequestPurchase finished ({0}): {1})",
                        result.Error?.code != null ? result.Error.code : 0, result.Error?.message != null ? result.Error.message : string.Empty));
                return result;
            }

            /// <summary>
            /// Takes no arguments and returns the SDK's retry result together with its error,
            /// neither of them altered.
            /// </summary>
            public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableRetryTransactionResult>> RequestRetryTransaction()
            {
                Logger.Log("[GamebaseAsyncWrapper] RequestRetryTransaction");

                System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableRetryTransactionResult>>
                    taskCompletion = new System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableRetryTransactionResult>>();

                Gamebase.Purchase.RequestRetryTransaction((retryResult, err) =>
                {
                    taskCompletion.SetResult(new GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableRetryTransactionResult>()
                    {
                        Response = retryResult,
                        Error = err
                    });
                });

                GamebaseAsyncResult<GamebaseResponse.Purchase.PurchasableRetryTransactionResult> result = await taskCompletion.Task;
                Logger.Log(string.Format("[GamebaseAsyncWrapper] RequestRetryTransaction finished ({0}): {1})",
                        result.Error?.code != null ? result.Error.code : 0, result.Error?.message != null ? result.Error.message : string.Empty));
                return result;
            }

            /// <summary>
            /// Returns the receipt list exactly as the SDK delivers it; a null list is not turned
            /// into an empty one.
            /// </summary>
            public static async System.Threading.Tasks.Task<GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableReceipt>>> RequestItemListOfNotConsumed()
            {
                Logger.Log("[GamebaseAsyncWrapper] RequestItemListOfNotConsumed");

                System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableReceipt>>>
                    taskCompletion = new System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableReceipt>>>();

                Gamebase.Purchase.RequestItemListOfNotConsumed((receipts, error) =>
                {
                    taskCompletion.SetResult(new GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableReceipt>>()
                    {
                        Response = receipts,
                        Error = error
                    });
                });

                    GamebaseAsyncResult<List<GamebaseResponse.Purchase.PurchasableReceipt>> result = await taskCompletion.Task;
                    Logger.Log(string.Format("[GamebaseAsyncWrapper] RequestItemListOfNotConsumed finished ({0}): {1})",
                            result.Error?.code != null ? result.Error.code : 0, result.Error?.message != null ? result.Error.message : string.Empty));
                    return result;
            }
        }

        /// <summary>
        /// These wrappers replace a null SDK error inside the callback, so Error on their results
        /// is never null.
        /// </summary>
        public static class Push
        {
            public static async System.Threading.Tasks.Task<GamebaseAsyncResult<GamebaseResponse.Push.PushConfiguration>> QueryPush()
            {
                Logger.Log("[GamebaseAsyncWrapper] QueryPush");

                System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<GamebaseResponse.Push.PushConfiguration>>
                    taskCompletion = new System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult<GamebaseResponse.Push.PushConfiguration>>();

                Gamebase.Push.QueryPush((pushConfig, error) =>
                {
                    // The substitute has code 0 and every other constructor argument null. Callers
                    // can check Error.code == 0 without a null test first.
                    taskCompletion.SetResult(new GamebaseAsyncResult<GamebaseResponse.Push.PushConfiguration>()
                    {
                        Response = pushConfig,
                        Error = error ?? new GamebaseError(0, null, null, null, null)
                    });
                });

                GamebaseAsyncResult<GamebaseResponse.Push.PushConfiguration> result = await taskCompletion.Task;
                Logger.Log(string.Format("[GamebaseAsyncWrapper] QueryPush finished ({0}): {1})",
                        result.Error?.code != null ? result.Error.code : 0, result.Error?.message != null ? result.Error.message : string.Empty));
                return result;
            }

            /// <summary>
            /// Passes the request-side configuration to the SDK and returns a result that holds
            /// only an error, never a response.
            /// </summary>
            public static async System.Threading.Tasks.Task<GamebaseAsyncResult> RegisterPush(GamebaseRequest.Push.PushConfiguration pushConfiguration)
            {
                Logger.Log("[GamebaseAsyncWrapper] RegisterPush");

                System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult>
                    taskCompletion = new System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult>();

                Gamebase.Push.RegisterPush(pushConfiguration, error =>
                {
                    taskCompletion.SetResult(new GamebaseAsyncResult()
                    {
                        Error = error ?? new GamebaseError(0, null, null, null, null)
                    });
                });

                GamebaseAsyncResult result = await taskCompletion.Task;
                Logger.Log(string.Format("[GamebaseAsyncWrapper] RegisterPush finished ({0}): {1})",
                        result.Error?.code != null ? result.Error.code : 0, result.Error?.message != null ? result.Error.message : string.Empty));
                return result;
            }
        }

        /// <summary>
        /// Unlike the other wrappers, this one writes nothing to the log.
        /// </summary>
        public static class Webview
        {
            /// <summary>
            /// The task completes when the SDK invokes the callback given as ShowWebView's third
            /// argument. The caller's onClose is invoked from that same callback.
            /// </summary>
            public static async System.Threading.Tasks.Task<GamebaseAsyncResult> OpenWebview(string url, Action onClose = null)
            {
                System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult>
                    completion = new System.Threading.Tasks.TaskCompletionSource<GamebaseAsyncResult>();

                // The second, fourth and fifth arguments are passed as null, so the SDK receives
                // only the URL and the completion callback.
                Gamebase.Webview.ShowWebView(url, null, callback =>
                {
                    // The task is completed before onClose is called. A null SDK error becomes a
                    // code-0 error, so Error is never null in this result.
                    completion.SetResult(new GamebaseAsyncResult()
                    {
                        Error = callback ?? new GamebaseError(0, null, null, null, null)
                    });

                    // When the caller omitted onClose, it keeps its default of null and nothing is
                    // invoked here.
                    onClose?.Invoke();
                }, null, null);

                return await completion.Task;
            }
        }
    }
}

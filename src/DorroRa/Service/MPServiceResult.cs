/*
 * Wraps a service outcome as a code, an optional JSON string and a GamebaseErrorCode, and adds
 * helpers that build requests and filter observed results by success.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

namespace DorroRa.Service
{
	public struct MPServiceResult
	{
		public MPServiceResultCode Code;
		public string Contents;
		/// <summary>
		/// Fail defaults this to 999, while Success leaves it at 0.
		/// </summary>
		public int GamebaseErrorCode;

		public bool IsSuccess { get { return Code.IsSuccess(); } }

		/// <summary>
		/// The list test is on T's type, so a List&lt;int&gt; goes through Json.NET and any other
		/// type through JsonUtility, matching how Success(object) encoded it.
		/// </summary>
		public T GetContents<T>()
		{
			// A list (the friends' numbers) has no JsonUtility form: it travels as a JSON array.
			return typeof(System.Collections.IList).IsAssignableFrom(typeof(T)) ? JsonConvert.DeserializeObject<T>(Contents) : JsonUtility.FromJson<T>(Contents);
		}

		public static MPServiceResult Fail(MPServiceResultCode result, int gamebaseErrorCode = 999)
		{
			return new MPServiceResult {Code = result, Contents = null, GamebaseErrorCode = gamebaseErrorCode};
		}

		public static MPServiceResult Success()
		{
			return new MPServiceResult {Code = MPServiceResultCode.Success, Contents = null};
		}

		/// <summary>
		/// A string argument binds to this overload rather than Success(object), so it is stored as
		/// is without being encoded again.
		/// </summary>
		public static MPServiceResult Success(string contents)
		{
			return new MPServiceResult {Code = MPServiceResultCode.Success, Contents = contents};
		}

		/// <summary>
		/// The object is turned into JSON with JsonUtility, so only fields that JsonUtility can
		/// serialize end up in Contents; a list becomes a JSON array.
		/// </summary>
		public static MPServiceResult Success(object contents)
		{
			return new MPServiceResult {Code = MPServiceResultCode.Success,
				Contents = contents is System.Collections.IList ? JsonConvert.SerializeObject(contents) : JsonUtility.ToJson(contents)
			};
		}
	}

	public static class MPServiceExtensions
	{
		public static bool IsSuccess(this MPServiceResultCode result)
		{
			return result == MPServiceResultCode.Success;
		}

		public static async Task<MPServiceResult> Request<T>(this IMPService service, string serviceName, T obj)
		{
			// The object is always encoded with JsonUtility here, whatever its type.
			return await service.Request(serviceName, JsonUtility.ToJson(obj));
		}

		/// <summary>A request without contents sends an empty JSON object.</summary>
		public static Task<MPServiceResult> Request(this IMPService service, string serviceName)
		{
			return service.Request(serviceName, "{}");
		}

		public static IObservable<MPServiceResult> AsObservable(this string serviceName)
		{
			// Lets a service name string be observed directly; results come from the GameService
			// singleton's request stream.
			return Singleton<GameService>.Instance.ObserveRequest(serviceName);
		}

		public static IObservable<string> WhenSucceeded(this IObservable<MPServiceResult> observable)
		{
			return observable.Where(r => r.IsSuccess).Select(r => r.Contents);
		}

		public static IObservable<T> WhenSucceeded<T>(this IObservable<MPServiceResult> observable)
		{
			// Contents are parsed once per successful result, for each subscriber.
			return observable.Where(r => r.IsSuccess).Select(r => r.GetContents<T>());
		}
		
		public static IObservable<MPServiceResultCode> WhenFailed(this IObservable<MPServiceResult> observable)
		{
			// Only the code is passed on, so the GamebaseErrorCode and contents of failures are
			// dropped.
			return observable.Where(r => !r.IsSuccess).Select(r => r.Code);
		}
	}
}

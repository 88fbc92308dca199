using Toast.Gamebase.LitJson;
using UnityEngine;


namespace Toast.Gamebase
{
    /// <summary>
    /// The result container class of Gamebase asynchronous API.
    /// The class combine a response data (eg : profile informations) and an error.
    /// The response assigned on success that error.code is equal GamebaseError.SUCCESS.
    /// </summary>
    public class GamebaseAsyncResult
    {
        /// <summary>
        /// An error is result of method invocation.
        /// This value is equal GamebaseError.SUCCESS that error.code and HasResult is false.
        /// </summary>
        public GamebaseError Error;
        
        /// <summary>
        /// Returns a boolean value indicating whether the result of "Error" assigned manually.
        /// </summary>
        public bool HasResult { get { return Error != null; } }
        
        /// <summary>
        /// Returns a boolean value indicating whether the result is success or not.
        /// This value is equal to the value of Gamebase.IsSuccess() method.
        /// </summary>
        public bool IsSuccess { get { return Gamebase.IsSuccess(Error); } }
    }
    
    /// <summary>
    /// The result container class of Gamebase asynchronous API.
    /// The class combine a response data (eg : profile informations) and an error.
    /// The response assigned on success that error.code is equal GamebaseError.SUCCESS.
    /// </summary>
    /// <typeparam name="T">A type of response data.</typeparam>
    public class GamebaseAsyncResult<T>
    {
        // Because error is not null even if the result is success, we can't use result.Error == null case.
        private GamebaseError error;
        
        /// <summary>
        /// A additional informations of asynchronous API.
        /// Use this value if the response is success and GamebaseError.SUCCESS.
        /// The success response may be null, this case is intentional. 
        /// Eg : LaunchingStatusResponse.
        /// </summary>
        public T Response;
        
        /// <summary>
        /// An error is result of method invocation.
        /// This value is set manually.
        /// This value is equal GamebaseError.SUCCESS that error.code and HasResult is false.
        /// If the value is null and assign null then the new value assigned GamebaseError.SUCCESS.
        /// </summary>
        public GamebaseError Error 
        { 
            // Null is swapped for a fresh code-0 error, so once Error is assigned, even with null,
            // it is never null again and HasResult stays true. Each null assignment creates its
            // own instance, so results never share the substitute. The non-generic class has no
            // such swap and keeps a null Error.
            set { error = value ?? new GamebaseError(){code=0}; } 
            // This is null only while Error has never been set, which is what lets HasResult tell
            // a fresh result from a filled one. Callers reading Error.code must check HasResult
            // first.
            get { return error; }
        }
        
        /// <summary>
        /// Returns a boolean value indicating whether the result of "Response" assigned manually.
        /// </summary>
        public bool HasResult { get { return Error != null; } }
        
        /// <summary>
        /// Returns a boolean value indicating whether the result is success or not.
        /// This value is equal to the value of Gamebase.IsSuccess() method.
        /// </summary>
        public bool IsSuccess { get { return Gamebase.IsSuccess(Error); } }
    }
}

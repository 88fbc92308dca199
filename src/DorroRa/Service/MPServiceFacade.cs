/*
 * Exposes one scene object as the static entry point to the game, platform, log and network
 * services, and routes service requests through a facade service. Start fills every service field,
 * so the static accessors, Request and ObserveRequest depend on it having run. Request passes each
 * call through onPreRequest, which records the JSON of "login" calls, then awaits the facade
 * service and hands the result to onPostRequest before returning it.
 */
using System;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace DorroRa.Service
{
    public partial class MPServiceFacade : Singleton<MPServiceFacade>, IMPService
    {
        [SerializeField] private string userIDForEditor; // MARK: 일정한 userID 사용을 위함
        [SerializeField] private STAR_OSType osTypeOverrideForEditor;

        public string UserIDForEditor => null;
        public STAR_OSType OSTypeOverrideForEditor => this.osTypeOverrideForEditor;

        private GameService gameService;
        private IPlatformService platformService;
        private IMPService logService;
        private IMPService networkService;
        private IMPService facadeService;

        /// <summary>
        /// Static with a public setter, so one value is shared by every caller.
        /// </summary>
        public static bool DoNotAllowFBLogout { get; set; }

        public static GameService Game => Instance.gameService;
        public static IPlatformService Platform => Instance.platformService;
        public static IMPService Log => Instance.logService;
        public static IMPService Network => Instance.networkService;

        public static STAR_OSType OSType => STAR_OSType.OS_ANDROID;

        private void Start()
        {
            this.gameService = GameService.Instance;
            // The platform service is built by a factory, while the game and network services
            // reuse existing singleton instances.
            this.platformService = PlatformServiceFactory.CreatePlatformService();
            this.networkService = NetworkService.Instance;

            // The log and facade services are new MPService instances, each parameterised by its
            // own handler type.
            this.logService = new MPService<LogServiceHandler>();
            this.facadeService = new MPService<MPServiceFacadeHandler>();
        }

        private string loginContents = null;

        /// <summary>
        /// A false return makes Request skip the facade call and return a ServicePrerequisiteFailed
        /// result instead.
        /// </summary>
        private bool onPreRequest(string serviceName, string contentsJson)
        {
            switch (serviceName)
            {
                case "login":
                    // Overwritten on each login request, so it holds only the most recent login
                    // payload.
                    this.loginContents = contentsJson;
                    break;
            }

            return true;
        }

        private void onPostRequest(string serviceName, string contentsJson, MPServiceResult result)
        {
            switch (serviceName)
            {
                case "login":
                    break;
            }
        }

        public async Task<MPServiceResult> Request(string serviceName, string contentsJson)
        {
            if (this.onPreRequest(serviceName, contentsJson))
            {
                var ret = await this.facadeService.Request(serviceName, contentsJson);
                // Gets the reply's Contents separately as well as the whole result.
                this.onPostRequest(serviceName, ret.Contents, ret);
                return ret;
            }

            return MPServiceResult.Fail(MPServiceResultCode.ServicePrerequisiteFailed, 999);
        }

        /// <summary>
        /// Delegates to the facade service, so subscribers receive that service's results for the
        /// given service name.
        /// </summary>
        public IObservable<MPServiceResult> ObserveRequest(string serviceName)
        {
            return this.facadeService.ObserveRequest(serviceName);
        }
    }
}

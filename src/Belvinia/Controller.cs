/*
 * A Unity component that turns server settings set in the inspector into the static Settings, then
 * exposes the singleton service instances and the pending request list. Awake runs Init, which
 * fills the URL and application-ID tables for each server instance type. Init also sets an
 * optional HTTP proxy and then initializes Log and JSONConverter, in that order. While the
 * component is alive, Update regularly clears finished requests, and quitting the application
 * aborts the rest.
 */
using System;
using UnityEngine;
using BestHTTP;

using Belvinia.Request;
using Belvinia.Services;

namespace Belvinia {
    public class Controller : MonoBehaviour {
        /// <summary>
        /// Each URL field is parsed with new Uri in Init, so a malformed value throws during Awake.
        /// </summary>
        public string TestServerUrl = "http://10.0.15.1:81/";
        public string TestServerApplicationID = "YOUR_TEST_APPLICATION_ID";
        public string StagingServerUrl = "https://api.example:8080/";
        public string StagingServerApplicationID = "YOUR_STAGING_APPLICATION_ID";
        public string ProductionServerUrl = "https://api.example:8080/";
        public string ProductionServerApplicationID = "YOUR_PRODUCTION_APPLICATION_ID";
        /// <summary>
        /// Selects which of the three URL and application-ID pairs the static Settings uses.
        /// </summary>
        public ServerInstanceTypes CurrentServerInstanceType;
        public bool IsLogEnabled = true;
        public bool IsLogPersisted = false;
        public string APIVersion = "2.2.2";
        public string GameVersion;
        /// <summary>
        /// A null or empty value leaves HTTPManager.Proxy unchanged; any other value must be an
        /// absolute URI.
        /// </summary>
        public string Proxy;

        /// <summary>
        /// Each service accessor only returns that service's static Instance, so every Controller
        /// shares the same service objects.
        /// </summary>
        public IAccountsService Accounts { get { return AccountsService.Instance; } }
        public IAchievementsService Achievements { get { return AchievementsService.Instance; } }
        public IApplicationStatesService ApplicationStates { get { return ApplicationStatesService.Instance; } }
        public ILeaderboardsService Leaderboards { get { return LeaderboardsService.Instance; } }
        public IMessagesService Messages { get { return MessagesService.Instance; } }
        public IOAuthService OAuth { get { return OAuthService.Instance; } }
        public IProfilesService Profiles { get { return ProfilesService.Instance; } }
        public IRelationsService Relations { get { return RelationsService.Instance; } }
        public IResourcesService Resources { get { return ResourcesService.Instance; } }
        public IScoresService Scores { get { return ScoresService.Instance; } }
        public ISessionsService Sessions { get { return SessionsService.Instance; } }
        public ITopicsService Topics { get { return TopicsService.Instance; } }
        public IUtilsService Utils { get { return UtilsService.Instance; } }

        public System.Collections.Generic.IEnumerable<IRequest> PendingRequests { get { return RequestRegistry.Requests; } }

        protected void Init() {
            // Every Settings value is assigned before Log.Init and JSONConverter.Init run, so
            // those values are already in place when the initializers execute.
            Settings.CurrentServerInstanceType = CurrentServerInstanceType;
            Settings.ApplicationIDs[ServerInstanceTypes.test] = TestServerApplicationID;
            Settings.ApplicationIDs[ServerInstanceTypes.staging] = StagingServerApplicationID;
            Settings.ApplicationIDs[ServerInstanceTypes.production] = ProductionServerApplicationID;
            Settings.IsLogEnabled = IsLogEnabled;
            Settings.IsLogPersisted = IsLogPersisted;
            Settings.BaseUris[ServerInstanceTypes.test] = new Uri(TestServerUrl);
            Settings.BaseUris[ServerInstanceTypes.staging] = new Uri(StagingServerUrl);
            Settings.BaseUris[ServerInstanceTypes.production] = new Uri(ProductionServerUrl);
            Settings.APIVersion = APIVersion;
            Settings.GameVersion = GameVersion;
            if(!String.IsNullOrEmpty(Proxy))
                HTTPManager.Proxy = new HTTPProxy(new Uri(Proxy));

            Log.Init();
            // On Mono this variable makes serialization use reflection instead of generated code,
            // which BinaryFormatter, as used by Entity.Clone, relies on where code cannot be
            // generated at runtime.
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

            JSONConverter.Init();

            Log.Debug("Belvinia Controller initialized");
        }

        /// <summary>
        /// Sets up API and initializes static class Settings, Log and JSONConverter.
        /// </summary>
        void Awake() {
            Init();
        }

        void Update() {
            // Clearing runs once every 60 frames, for example on frames 60, 120 and 180, rather
            // than on every frame.
            if(Time.frameCount % 60 == 0) {
                RequestRegistry.ClearFinished();
            }
        }

        void OnApplicationQuit() {
            // Aborts any requests still registered when the application quits.
            AbortAllRequests();
        }

        /// <summary>
        /// Aborts all pending or in-progress requests
        /// </summary>
        public void AbortAllRequests() {
            RequestRegistry.AbortAll();
        }
    }
}

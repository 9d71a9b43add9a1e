/*
 * Holds the process-wide set of platform services and drives them. The private constructor chooses
 * implementations once, based on an environment variable, the runtime platform and a build flag.
 * Init then initializes the utilities and the services, and builds the per-interface lookup that
 * GetService<T> reads, so typed lookups return null before Init. Update is polled from outside; it
 * ticks each ready service and settles its outstanding requests, either firing their callbacks or
 * dropping stale ones. Destroy releases only the utilities, while Shutdown shuts down and forgets
 * the services.
 */
using System;
using Elrizo.Legends.Builds;
using Elrizo.Legends.View.Utils.Random;
using UnityEngine;
using Elrizo.Legends.Utils;
using System.Collections.Generic;

namespace Elrizo.Legends.Services.Platform
{
    public class PlatformManager
    {
        /// <summary>
        /// Measured in seconds and compared against Unix-second timestamps in Update. A request
        /// still pending after more than 30 seconds is removed without its callback.
        /// </summary>
        private static int PLATFORM_SERVICE_TIMEOUT = 30;
        /// <summary>
        /// When true, the dummy services are installed as if the environment variable had asked for
        /// them.
        /// </summary>
        private static bool FORCE_DUMMY = false;
        private static PlatformManager _instance = null;

        /// <summary>
        /// Created on first access, so the constructor's service selection runs at that moment.
        /// </summary>
        public static PlatformManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlatformManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Lets callers check for an instance without creating one through Instance.
        /// </summary>
        public static bool IsInstanceValid
        {
            get
            {
                return _instance != null ? true : false;
            }
        }

        /// <summary>
        /// Keyed by service kind. It is filled only in the constructor and emptied by Shutdown.
        /// </summary>
        private readonly Dictionary<ServiceType, IService> services;
        /// <summary>
        /// Typed view of the services, filled by CachePerInterface during Init and read by
        /// GetService&lt;T&gt;.
        /// </summary>
        private readonly Dictionary<Type, IService> servicesPerInterface;
        private IPlatformUtils platformUtils;
        public IPlatformUtils Utils { get { return platformUtils; } }
        private IRandomProviderFactory randomProviderFactory;
        public IRandomProviderFactory RandomProviderFactory { get { return randomProviderFactory; } }

        /// <summary>
        /// Only these three kinds can be fetched through GetService&lt;T&gt;. A DRM service is
        /// reachable only through GetService(ServiceType).
        /// </summary>
        private readonly Dictionary<ServiceType, Type> serviceTypeMapping = new Dictionary<ServiceType, Type>()
        {
            { ServiceType.ACHIEVEMENTS, typeof(IServiceAchievements) },
            { ServiceType.CLOUD_SAVE, typeof(IServiceCloudSave) },
            { ServiceType.CRASH_REPORT, typeof(IServiceCrashReport) },
        };

        private PlatformManager()
        {
            servicesPerInterface = new Dictionary<Type, IService>();

            services = new Dictionary<ServiceType, IService>();

            randomProviderFactory = new SystemRandomProviderFactory();

            // Selection order: 'none' leaves everything empty; 'dummy' or FORCE_DUMMY installs
            // dummies without crash reporting; desktop players and editors get Steam services; any
            // other platform gets nothing here.
            if (Environment.GetEnvironmentVariable("LEGENDSKR_DEV_SERVICES_MODE") == "none")
            {
                Debug.Log("!!!!! PLATFORM SERVICES: disabled via envvar");
            }
            else if (Environment.GetEnvironmentVariable("LEGENDSKR_DEV_SERVICES_MODE") == "dummy" || FORCE_DUMMY)
            {
                Debug.Log("!!!!! PLATFORM SERVICES: forecd to dummy via envvar");

                platformUtils = new DummyPlatformUtils();
                services.Add(ServiceType.ACHIEVEMENTS, new DummyAchievements());
                services.Add(ServiceType.CLOUD_SAVE, new DummyCloudSave());
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer ||
                    Application.platform == RuntimePlatform.OSXPlayer ||
                    Application.platform == RuntimePlatform.LinuxPlayer ||
                    Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.OSXEditor ||
                    Application.platform == RuntimePlatform.LinuxEditor)
            {
                platformUtils = new SteamPlatformUtils();

                services.Add(ServiceType.ACHIEVEMENTS, new SteamAchievements());
                services.Add(ServiceType.CLOUD_SAVE, new SteamCloudSave());
                services.Add(ServiceType.CRASH_REPORT, new UnityCrashReport());
            }

            // The editor fallback fills only missing slots. With the variable set to 'none', an
            // editor session still ends up with dummy achievements, cloud save and utilities, but
            // no crash report.
            if (Application.isEditor)
            {
                if (!services.ContainsKey(ServiceType.ACHIEVEMENTS))
                    services.Add(ServiceType.ACHIEVEMENTS, new DummyAchievements());

                if (!services.ContainsKey(ServiceType.CLOUD_SAVE))
                    services.Add(ServiceType.CLOUD_SAVE, new DummyCloudSave());

                if (platformUtils == null)
                    platformUtils = new DummyPlatformUtils();
            }

            // The DRM service is added on top of whatever was chosen above, and only for macOS
            // players with the build flag set.
            bool _afpActive = BuildFlavors.config.drm.afp;

            if (Application.platform == RuntimePlatform.OSXPlayer && _afpActive)
            {
                services.Add(ServiceType.DRM, new AppleFairPlay());
            }
        }

        /// <summary>
        /// The utilities initialize first, then each service in dictionary order.
        /// GetService&lt;T&gt; returns nothing useful until this has run.
        /// </summary>
        public void Init()
        {
            if (platformUtils != null)
                platformUtils.Init();

            foreach (var pair in services)
            {
                // Services other than cloud save and achievements receive null arguments.
                Dictionary<string, string> args = null;

                if (pair.Key == ServiceType.CLOUD_SAVE || pair.Key == ServiceType.ACHIEVEMENTS)
                {
                    args = new Dictionary<string, string>();

                    string container = BuildFlavors.config.cloud.container;
                    args.Add("containerName", container);
                }

                pair.Value.Init(args);
            }

            // Runs last so the typed lookup reflects every service just initialized.
            // Dictionary.Add throws on a duplicate key, so this expects one Init per instance.
            CachePerInterface();
        }

        /// <summary>
        /// Tears down only the utilities; services keep running until Shutdown is called.
        /// </summary>
        public void Destroy()
        {
            if (platformUtils != null)
            {
                platformUtils.Destroy();
                platformUtils = null;
            }
        }

        private void CachePerInterface()
        {
            foreach (var pair in serviceTypeMapping)
            {
                // Kinds not installed on this platform are skipped, so the typed lookup holds only
                // the services that are present.
                var service = GetService(pair.Key);

                if (service != null)
                {
                    servicesPerInterface.Add(pair.Value, service);
                }
            }
        }

        public void Shutdown()
        {
            foreach (var service in services)
                service.Value.Shutdown();

            services.Clear();
        }

        /// <summary>
        /// Called by the polling behaviour about once per second of unscaled time. Services that
        /// are not ready are skipped entirely, including their requests. A paused service skips its
        /// own Update, but its requests are still settled.
        /// </summary>
        public void Update()
        {
            if (platformUtils != null)
                platformUtils.Update();

            foreach (var entry in services)
            {
                var service = entry.Value;

                if (service.IsReady())
                {
                    if (!service.IsPaused())
                        service.Update();

                    // Pending requests are copied out first because RemoveRequest changes the
                    // request dictionary, and changing a Dictionary while enumerating it throws.
                    List<IRequest> removeRequests = new List<IRequest>();

                    foreach (KeyValuePair<int, IRequest> reqPair in service.GetRequests())
                    {
                        IRequest req = reqPair.Value;
                        if (req.GetStatus() == RequestStatus.PENDING)
                        {
                            removeRequests.Add(req);
                        }
                    }

                    long now = Util.UnixEpochNowSeconds();

                    foreach (IRequest req in removeRequests)
                    {
                        // Each request gets one update and is then classified. If it is still
                        // pending and older than the timeout, it is dropped silently. Any other
                        // status, including NONE or ERROR, fires its callback and is removed.
                        // Example: a request created at 1000 and still pending at 1031 gives 31 >
                        // 30, so it is removed.
                        service.UpdateRequest(req.GetId());

                        if (req.GetStatus() == RequestStatus.PENDING)
                        {
                            if (now - req.GetTimestamp() > PLATFORM_SERVICE_TIMEOUT)
                            {
                                service.RemoveRequest(req.GetId());
                            }
                        }
                        else
                        {
                            req.OnFinished();
                            service.RemoveRequest(req.GetId());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when this kind was not installed.
        /// </summary>
        public IService GetService(ServiceType type)
        {
            if (services.ContainsKey(type))
            {
                return services[type];
            }

            return null;
        }

        /// <summary>
        /// Returns default(T), which is null for the mapped interface types, when T is not mapped,
        /// its service is missing, or Init has not yet run.
        /// </summary>
        public T GetService<T>() where T : IService
        {
            Type serviceInterfaceType = typeof(T);

            if (servicesPerInterface.ContainsKey(serviceInterfaceType))
            {
                return (T)servicesPerInterface[serviceInterfaceType];
            }

            return default(T);
        }
    }
}

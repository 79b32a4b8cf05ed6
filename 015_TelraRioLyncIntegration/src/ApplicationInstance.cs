/*
 * Builds the program's service graph when constructed and hands the started services to a service
 * manager that this class owns and disposes. Each service gets its collaborators through
 * properties and then has Initialize called. Services are created only after the ones they depend
 * on, so every dependency is already initialized when it is handed over. The proxy, environment,
 * cache and platform services are shared by most of the later objects. Any exception during wiring
 * escapes the constructor.
 */
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Service;
using System;

namespace TelraRio.LyncIntegration
{
    /// <summary>
    /// Constructing an instance starts the whole service set, so the constructor is where startup
    /// failures surface.
    /// </summary>
    public class ApplicationInstance : IDisposable
    {
        public ApplicationInstance()
        {
            _serviceManager = new LyncIntegrationServiceManager();
            this.InitializeService(_serviceManager);
        }
        /// <summary>
        /// Callers get the interface, while disposal goes through this class's Dispose.
        /// </summary>
        public ILyncIntegrationServiceManager ServiceManager
        {
            get { return _serviceManager; }
        }

        /// <summary>
        /// Assigned only in the constructor and never replaced, so Dispose can use it without a
        /// null check.
        /// </summary>
        private LyncIntegrationServiceManager _serviceManager;

        /// <summary>
        /// Releases the services only through the manager and does not touch the individual service
        /// objects.
        /// </summary>
        public void Dispose()
        {
            _serviceManager.Dispose();
        }

        private static readonly ILogger Log = LogFactory.GetLogger();
       
        /// <summary>
        /// The order of the blocks below is the dependency order. Moving a block ahead of something
        /// it takes would hand it an object whose Initialize has not run yet.
        /// </summary>
        private void InitializeService(ILyncIntegrationServiceManager serviceManager)
        {
            try
            {
                // Created first because the environment, platform, contact, conversation and
                // presence objects all take this proxy.
                LyncProxy lyncProxy = new LyncProxy();
                lyncProxy.Initialize();

                // The proxy must be assigned before Initialize, since it is set here and nowhere
                // later.
                ApplicationEnvironment applicationEnvironment = new ApplicationEnvironment();
                applicationEnvironment.LyncProxy = lyncProxy;
                applicationEnvironment.Initialize();

                CacheService cacheService = new CacheService();
                cacheService.ApplicationEnvironment = applicationEnvironment;
                // Cache operators are registered by name together with the type stored under it,
                // before the cache service is initialized.
                CacheObjectProperty prop1 = new CacheObjectProperty("AuthenticationInfo", typeof(AuthenticationInfo));
                cacheService.RegisterCacheOperator(prop1);
                CacheObjectProperty accountProp = new CacheObjectProperty("AccountInfo", typeof(AccountInfo));
                cacheService.RegisterCacheOperator(accountProp);
                cacheService.Initialize();

                // Needs the environment, cache and proxy, so it can only start once all three have
                // been initialized.
                PlatformService platformService = new PlatformService();
                platformService.ApplicationEnvironment = applicationEnvironment;
                platformService.CacheService = cacheService;
                platformService.LyncProxy = lyncProxy;
                platformService.Initialize();

                AccountService accountService = new AccountService();
                accountService.PlatformService = platformService;
                accountService.CacheService = cacheService;
                accountService.Initialize();

                // Comes after the account service because it takes it, and the account service in
                // turn needs the platform service.
                ChromiumFXController chromiumController = new ChromiumFXController();
                chromiumController.ApplicationEnvironment = applicationEnvironment;
                chromiumController.PlatformService = platformService;
                chromiumController.AccountService = accountService;
                chromiumController.Initialize();

                ContactService contactService = new ContactService();
                contactService.LyncProxy = lyncProxy;
                contactService.PlatformService = platformService;
                contactService.Initialize();

                ActiveMonitor activeMonitor = new ActiveMonitor();
                activeMonitor.ChromiumFXController = chromiumController;
                activeMonitor.Initialize();

                // Starts after the contact service and the browser controller, which it is given.
                LyncContactMonitor lyncContactMonitor = new LyncContactMonitor();
                lyncContactMonitor.ChromiumFXController = chromiumController;
                lyncContactMonitor.PlatformService = platformService;
                lyncContactMonitor.ContactService = contactService;
                lyncContactMonitor.ApplicationEnvironment = applicationEnvironment;
                lyncContactMonitor.Initialize();

                ConversationService conversationService = new ConversationService();
                conversationService.LyncProxy = lyncProxy;
                conversationService.ApplicationEnvironment = applicationEnvironment;
                conversationService.Initialize();

                // Joins the browser controller to the conversation service, so both are created
                // before it.
                MessageTransmitter messageTransmitter = new MessageTransmitter();
                messageTransmitter.ChromiumFXController = chromiumController;
                messageTransmitter.ConversationService = conversationService;
                messageTransmitter.Initialize();

                ZoomService zoomService = new ZoomService();
                zoomService.ApplicationEnvironment = applicationEnvironment;
                zoomService.Initialize();

                MeetingCreator meetingCreator = new MeetingCreator();
                meetingCreator.ApplicationEnvironment = applicationEnvironment;
                meetingCreator.ZoomService = zoomService;
                meetingCreator.AccountService = accountService;
                meetingCreator.ChromiumFXController = chromiumController;
                meetingCreator.Initialize();

                UpdateManager updateManager = new UpdateManager();
                updateManager.PlatformService = platformService;
                updateManager.ApplicationEnvironment = applicationEnvironment;
                updateManager.CacheService = cacheService;
                updateManager.AccountService = accountService;
                // Unlike the two earlier operators, this one is added after the cache service has
                // already been initialized, but before the update manager that reads it starts.
                CacheObjectProperty updateProp = new CacheObjectProperty("UpdateInfo", typeof(UpdateInfo));
                cacheService.RegisterCacheOperator(updateProp);
                updateManager.Initialize();

                LyncPresenceManager lyncPresenceManager = new LyncPresenceManager();
                lyncPresenceManager.ActiveMonitor = activeMonitor;
                lyncPresenceManager.LyncProxy = lyncProxy;
                lyncPresenceManager.Initialize();

                // Registration happens only after every object above has initialized, so if any
                // step throws, the manager is left with nothing registered.
                serviceManager.RegisterService(applicationEnvironment);
                serviceManager.RegisterService(cacheService);
                serviceManager.RegisterService(contactService);
                serviceManager.RegisterService(platformService);
                serviceManager.RegisterService(conversationService);
                serviceManager.RegisterService(zoomService);
                serviceManager.RegisterService(lyncProxy);
                serviceManager.RegisterService(accountService);
                serviceManager.RegisterService(chromiumController);
                serviceManager.RegisterService(lyncContactMonitor);
                serviceManager.RegisterService(activeMonitor);
                serviceManager.RegisterService(messageTransmitter);
                serviceManager.RegisterService(meetingCreator);
                serviceManager.RegisterService(lyncPresenceManager);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace; the exception reaches the
                // constructor's caller unchanged.
                throw;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Service;
using TelraRio.LyncIntegration.Function;
using Microsoft.Win32;

namespace TelraRio.LyncIntegration
{
    /// <summary>
    /// ViewModel Class for FunctionContainerWindow
    /// </summary>
    public class FunctionContainerViewModel : BaseViewModel
    {
        FunctionViewModel _activeContent;
        List<FunctionViewModel> _functionViewModels;
        string _location;
        /// <summary>
        /// Set when the browser navigated by itself, so the next active-content change skips
        /// reloading the page already shown.
        /// </summary>
        bool _refreshInBrowserContent;

        /// <summary>
        /// Constructor
        /// </summary>
        public FunctionContainerViewModel(ILyncIntegrationServiceManager serviceManager)
        {
            _functionViewModels = new List<FunctionViewModel>();
            this.ChromiumFXController = serviceManager.GetService<IChromiumFXController>("ChromiumFXController");
            this.ParameterSetter = serviceManager.GetService<IApplicationParameterNotification>("ApplicationEnvironment");

            this.InitializeFunctions();
            this.InitializeChromiumFX(serviceManager);
            this.RegisterEvents(serviceManager);
        }

        /// <summary>
        /// Service object to handler the embedded browser
        /// </summary>
        IChromiumFXController ChromiumFXController { get; set; }

        /// <summary>
        /// Application parameter notification
        /// </summary>
        IApplicationParameterNotification ParameterSetter { get; set; }

        /// <summary>
        /// Current content view
        /// </summary>
        public FunctionViewModel ActiveContent
        {
            get { return _activeContent; }
            set
            {
                this.SetActiveContent(value, null);
            }
        }

        /// <summary>
        /// All content views
        /// </summary>
        public System.Collections.Generic.IList<FunctionViewModel> FunctionViewModels
        {
            get { return this._functionViewModels; }
        }

        /// <summary>
        /// Initialize function modules
        /// </summary>
        private void InitializeFunctions()
        {
            CallFunctionViewModel t1 = new CallFunctionViewModel();
            _functionViewModels.Add(t1);

            ConfFunctionViewModel t2 = new ConfFunctionViewModel();
            _functionViewModels.Add(t2);

            if (CheckMeetingEnabled())
            {
                MeetingFunctionViewModel t3 = new MeetingFunctionViewModel();
                _functionViewModels.Add(t3);
            }
        }

        /// <summary>
        /// Initialize chromium fx instance and event
        /// </summary>
        private void InitializeChromiumFX(ILyncIntegrationServiceManager serviceManager)
        {
            //Register event for embedded browser
            ChromiumFXController.GetOperator("Function").ConfigWebBrowser((ins) =>
            {
                ins.OnLoadingStateChange += (o, e) =>
                {
                    if (!e.IsLoading)
                    {
                        string url = e.Browser.MainFrame.Url;
                        int pos = url.IndexOf("?");
                        _location = url;
                        if (pos > 0)
                        {
                            _location = url.Substring(0, pos);
                        }
                        // The first view model whose base location appears in the URL wins, so
                        // list order decides ties between overlapping paths.
                        FunctionViewModel t = _functionViewModels.Find((vm) =>
                        {
                            return _location.Contains(vm.GetContentLocation(null));
                        });

                        // Content is switched only when the URL is deeper than the function's base
                        // path; landing exactly on the base path changes nothing.
                        if (t != null && !_location.EndsWith(t.GetContentLocation(null)))
                        {
                            _refreshInBrowserContent = true;
                            this.ActiveContent = t;
                        }
                    }
                };
            });
        }

        /// <summary>
        /// Register events for sigin/signout, etc.
        /// </summary>
        /// <param name="serviceManager">TelraRio Lync Integration Service Manager</param>
        private void RegisterEvents(ILyncIntegrationServiceManager serviceManager)
        {
            IPlatformService platformService = serviceManager.GetService<IPlatformService>("PlatformService");
            IApplicationEnvironment env = serviceManager.GetService<IApplicationEnvironment>("ApplicationEnvironment");
            env.ApplicationParametersUpdated += (o, e) =>
            {
                // Requests that arrive before authentication are dropped, not queued.
                if (platformService.IsAuthenticated)
                    this.ActiveFunction(e.ActionType, e.ContactId);
            };

            if (platformService.IsAuthenticated)
            {
                this.InitializeActiveContent();
            }

            //Set active content to the default one when user signed in
            platformService.AuthenticateCompleted += (o, e) =>
            {
                this.InitializeActiveContent();
            };

            //Clear active content when user signed off
            platformService.RevokeCompleted += (o, e) =>
            {
                // The page is blanked before the selection is cleared; no property-changed
                // notification is raised here.
                ChromiumFXController.GetOperator("Function").Refresh("about:blank");
                if (this._activeContent != null)
                {
                    this._activeContent.IsSelected = false;
                    this._activeContent = null;
                }
            };
        }

        /// <summary>
        /// Load the content when current content point to a different view
        /// </summary>
        /// <param name="vm">The view model explain which view should be showed</param>
        /// <param name="currentContactId">The data for providing web api call</param>
        private void RefreshBrowserContent(FunctionViewModel vm, string currentContactId)
        {
            // The flag is reset on every call, so it suppresses at most one reload.
            if(!_refreshInBrowserContent)
                ChromiumFXController.GetOperator("Function").Refresh(vm.GetContentLocation(currentContactId));
            _refreshInBrowserContent = false;
        }

        /// <summary>
        /// Initialize the ActiveContent to be the first function item
        /// </summary>
        private void InitializeActiveContent()
        {
            // Sets the field directly, so the first function is selected without loading its page.
            this._activeContent = this._functionViewModels.Count > 0 ? this._functionViewModels[0] : null;
            if (this._activeContent != null)
                this._activeContent.IsSelected = true;
            OnPropertyChanged("ActiveContent");
        }

        /// <summary>
        /// Trigger desired function
        /// </summary>
        /// <param name="actionType">The viewmodel name</param>
        /// <param name="contactId">Current contact id</param>
        private void ActiveFunction(string actionType, string contactId)
        {
            FunctionViewModel t = _functionViewModels.Find(vm => { return vm.Name == actionType; });
            if (t != null)
            {
                this.SetActiveContent(t, contactId);
            }
            else
            {
                if (ActiveContent == null)
                {
                    // Throws when the list is empty; the constructor always adds two entries, so
                    // it is not empty here.
                    this.SetActiveContent(_functionViewModels[0], contactId);
                }
            }
        }

        /// <summary>
        /// Set current active content
        /// </summary>
        /// <param name="function">Current content</param>
        /// <param name="currentContactId">The data for providing web api call</param>
        private void SetActiveContent(FunctionViewModel function, string currentContactId)
        {
            // Selecting the current content again still reloads it, so a new contact id takes
            // effect.
            if (function != this._activeContent)
            {
                if (_activeContent != null)
                {
                    _activeContent.IsSelected = false;
                }
                _activeContent = function;
                if (_activeContent != null)
                {
                    _activeContent.IsSelected = true;
                    this.RefreshBrowserContent(_activeContent, currentContactId);
                }
                OnPropertyChanged("ActiveContent");
            }
            else
            {
                if (_activeContent != null)
                {
                    this.RefreshBrowserContent(_activeContent, currentContactId);
                }
            }
        }

        /// <summary>
        /// Check if the registry key for the Lync integration isn't exist,
        /// It means this function will be not enabled
        /// </summary>
        /// <returns>True: Enable this function, False: Disable this function</returns>
        private bool CheckMeetingEnabled()
        {
            // The meeting function is enabled when the app key exists under Office 15.0 or 16.0,
            // in either the 64-bit or the 32-bit registry view.
            RegistryKey t1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Office\\15.0\\Lync\\SessionManager\\Apps\\{67C31043-67E6-4910-9267-2FC977D8E4C0}");
            RegistryKey t2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Office\\15.0\\Lync\\SessionManager\\Apps\\{67C31043-67E6-4910-9267-2FC977D8E4C0}");
            RegistryKey t3 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Office\\16.0\\Lync\\SessionManager\\Apps\\{67C31043-67E6-4910-9267-2FC977D8E4C0}");
            RegistryKey t4 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Office\\16.0\\Lync\\SessionManager\\Apps\\{67C31043-67E6-4910-9267-2FC977D8E4C0}");
            bool enabled = t1 != null || t2 != null || t3 != null || t4 != null;
            if (t1 != null) t1.Close();
            if (t2 != null) t2.Close();
            if (t3 != null) t3.Close();
            if (t4 != null) t4.Close();
            return enabled;
        }
    }
}

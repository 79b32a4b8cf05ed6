// Stand-in for ChromiumFX's browser-side objects (namespace Chromium): browser, frame, host, client, window info,
// handler holders whose events the stand-in raises, menu/key/download values and callbacks.
using System;
using Chromium.Event;
using Chromium.WebBrowser;

namespace Chromium
{
    public class CfxBrowser
    {
        readonly ChromiumWebBrowser owner;
        internal CfxBrowser(ChromiumWebBrowser owner) { this.owner = owner; MainFrame = new CfxFrame(owner); }
        public CfxFrame MainFrame { get; }
        public void Reload() => owner.Reload();
        public void ReloadIgnoreCache() => owner.Reload();
        public void StopLoad() => owner.StopLoad();
    }

    public class CfxFrame
    {
        readonly ChromiumWebBrowser owner;
        internal CfxFrame(ChromiumWebBrowser owner) { this.owner = owner; }
        public string Url { get; internal set; } = "about:blank";
        public string Name => "";
        public void LoadUrl(string url) => owner.LoadUrl(url);
        public void LoadString(string stringVal, string url) => owner.QueueLoadString(stringVal, url);
        /// <summary>Visit gets the current document text on the UI thread after this call returns.</summary>
        public void GetSource(CfxStringVisitor visitor) => owner.PostToUi(() => visitor.RaiseVisit(new CfxStringVisitorVisitEventArgs(owner.DocumentText)));
        public void ViewSource() { }
        public void Paste() { }
    }

    public class CfxBrowserHost
    {
        readonly ChromiumWebBrowser owner;
        internal CfxBrowserHost(ChromiumWebBrowser owner) { this.owner = owner; }
        public CfxClient Client { get; } = new CfxClient();
        public double ZoomLevel { get; set; }
        public void ShowDevTools(CfxWindowInfo windowInfo, CfxClient client, CfxBrowserSettings settings, object inspectElementAt) { }
        public void Print() { }
        public void StartDownload(string url) => Download.Start(owner, url);
    }

    public class CfxClient
    {
        public event CfxGetKeyboardHandlerEventHandler GetKeyboardHandler;
        internal void Raise(CfxGetKeyboardHandlerEventArgs e) => GetKeyboardHandler?.Invoke(this, e);
    }

    public class CfxWindowInfo
    {
        public WindowStyle Style { get; set; }
        public IntPtr ParentWindow { get; set; }
        public string WindowName { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class CfxBrowserSettings
    {
        public CfxState Javascript { get; set; }
        public CfxState JavascriptOpenWindows { get; set; }
        public CfxState Plugins { get; set; }
        public CfxState LocalStorage { get; set; }
        public CfxState Databases { get; set; }
        public CfxState ApplicationCache { get; set; }
        public CfxState Webgl { get; set; }
        public int DefaultFontSize { get; set; }
    }

    public class CfxMenuModel
    {
        internal CfxMenuModel() { }
        public bool Clear() => true;
    }

    public class CfxContextMenuParams
    {
        internal CfxContextMenuParams() { }
        public string LinkUrl => "";
        public string SourceUrl => "";
        public string SelectionText => "";
        public bool IsEditable => false;
        public CfxContextMenuMediaType MediaType => CfxContextMenuMediaType.None;
    }

    public class CfxKeyEvent
    {
        internal CfxKeyEvent(CfxKeyEventType type, int windowsKeyCode, uint modifiers) { Type = type; WindowsKeyCode = windowsKeyCode; Modifiers = modifiers; }
        public CfxKeyEventType Type { get; }
        public int WindowsKeyCode { get; }
        public uint Modifiers { get; }
    }

    public class CfxDownloadItem
    {
        internal CfxDownloadItem() { }
        public uint Id { get; internal set; }
        public string FullPath { get; internal set; } = "";
        public long TotalBytes { get; internal set; }
        public int PercentComplete { get; internal set; }
        public bool IsComplete { get; internal set; }
        public bool IsValid { get; internal set; } = true;
    }

    public class CfxAuthCallback
    {
        internal CfxAuthCallback() { }
        public void Continue(string username, string password) { }
        public void Cancel() { }
    }

    public class CfxJsDialogCallback
    {
        internal CfxJsDialogCallback() { }
        /// <summary>Answers the dialog; no page waits on it here.</summary>
        public void Continue(bool success, string userInput) { }
    }

    public class CfxBeforeDownloadCallback
    {
        readonly Action<string> onContinue;
        int continued;
        internal CfxBeforeDownloadCallback(Action<string> onContinue) { this.onContinue = onContinue; }
        /// <summary>Saves the download to downloadPath; there is no dialog to show. Later calls are ignored.</summary>
        public void Continue(string downloadPath, bool showDialog)
        {
            if (System.Threading.Interlocked.Exchange(ref continued, 1) == 0) onContinue(downloadPath);
        }
    }

    public class CfxDownloadItemCallback
    {
        internal CfxDownloadItemCallback() { }
        internal volatile bool Cancelled;
        public void Cancel() { Cancelled = true; }
    }

    public class CfxContextMenuHandler
    {
        public event CfxOnBeforeContextMenuEventHandler OnBeforeContextMenu;
        public event CfxRunContextMenuEventHandler RunContextMenu;
        internal void Raise(CfxOnBeforeContextMenuEventArgs e) => OnBeforeContextMenu?.Invoke(this, e);
        internal void Raise(CfxRunContextMenuEventArgs e) => RunContextMenu?.Invoke(this, e);
    }

    public class CfxLifeSpanHandler
    {
        public event CfxOnBeforePopupEventHandler OnBeforePopup;
    }

    public class CfxRequestHandler
    {
        public event CfxGetResourceHandlerEventHandler GetResourceHandler;
        public event CfxOnResourceLoadCompleteEventHandler OnResourceLoadComplete;
        public event CfxOnBeforeBrowseEventHandler OnBeforeBrowse;
        public event CfxOnOpenUrlfromTabEventHandler OnOpenUrlfromTab;
        public event CfxRequestHandlerGetAuthCredentialsEventHandler GetAuthCredentials;
        public event CfxOnResourceResponseEventHandler OnResourceResponse;
        public event CfxOnProtocolExecutionEventHandler OnProtocolExecution;
        internal void Raise(CfxGetResourceHandlerEventArgs e) => GetResourceHandler?.Invoke(this, e);
        internal void Raise(CfxOnResourceLoadCompleteEventArgs e) => OnResourceLoadComplete?.Invoke(this, e);
        internal void Raise(CfxOnBeforeBrowseEventArgs e) => OnBeforeBrowse?.Invoke(this, e);
        internal void Raise(CfxOnResourceResponseEventArgs e) => OnResourceResponse?.Invoke(this, e);
        internal void Raise(CfxOnProtocolExecutionEventArgs e) => OnProtocolExecution?.Invoke(this, e);
    }

    public class CfxLoadHandler
    {
        public event CfxOnLoadStartEventHandler OnLoadStart;
        public event CfxOnLoadEndEventHandler OnLoadEnd;
        public event CfxOnLoadingStateChangeEventHandler OnLoadingStateChange;
        public event CfxOnLoadErrorEventHandler OnLoadError;
        internal void Raise(CfxOnLoadStartEventArgs e) => OnLoadStart?.Invoke(this, e);
        internal void Raise(CfxOnLoadEndEventArgs e) => OnLoadEnd?.Invoke(this, e);
        internal void Raise(CfxOnLoadingStateChangeEventArgs e) => OnLoadingStateChange?.Invoke(this, e);
        internal void Raise(CfxOnLoadErrorEventArgs e) => OnLoadError?.Invoke(this, e);
    }

    public class CfxDisplayHandler
    {
        public event CfxOnTitleChangeEventHandler OnTitleChange;
        public event CfxOnAddressChangeEventHandler OnAddressChange;
        public event CfxOnFaviconUrlchangeEventHandler OnFaviconUrlchange;
        public event CfxOnStatusMessageEventHandler OnStatusMessage;
        public event CfxOnFullscreenModeChangeEventHandler OnFullscreenModeChange;
        internal void Raise(CfxOnTitleChangeEventArgs e) => OnTitleChange?.Invoke(this, e);
        internal void Raise(CfxOnAddressChangeEventArgs e) => OnAddressChange?.Invoke(this, e);
    }

    public class CfxDownloadHandler
    {
        public event CfxOnBeforeDownloadEventHandler OnBeforeDownload;
        public event CfxOnDownloadUpdatedEventHandler OnDownloadUpdated;
        internal void Raise(CfxOnBeforeDownloadEventArgs e) => OnBeforeDownload?.Invoke(this, e);
        internal void Raise(CfxOnDownloadUpdatedEventArgs e) => OnDownloadUpdated?.Invoke(this, e);
    }

    public class CfxKeyboardHandler
    {
        public event CfxOnKeyEventEventHandler OnKeyEvent;
        internal void Raise(CfxOnKeyEventEventArgs e) => OnKeyEvent?.Invoke(this, e);
    }

    public class CfxJsDialogHandler
    {
        public event CfxOnJsDialogEventHandler OnJsDialog;
    }
}

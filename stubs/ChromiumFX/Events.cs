// Stand-in for ChromiumFX's event arguments and delegates (namespace Chromium.Event): the values a browser passes
// with each event, and SetReturnValue where the handler answers.
using System;

namespace Chromium.Event
{
    public class CfxEventArgs : EventArgs { }

    /// <summary>Event args whose handler answers through SetReturnValue; the last call wins.</summary>
    public class CfxReturnEventArgs<T> : CfxEventArgs
    {
        internal T ReturnValue;
        public void SetReturnValue(T returnValue) { ReturnValue = returnValue; }
    }

    public delegate void CfxProcessRequestEventHandler(object sender, CfxProcessRequestEventArgs e);
    public delegate void CfxGetResponseHeadersEventHandler(object sender, CfxGetResponseHeadersEventArgs e);
    public delegate void CfxReadResponseEventHandler(object sender, CfxReadResponseEventArgs e);
    public delegate void CfxGetResourceHandlerEventHandler(object sender, CfxGetResourceHandlerEventArgs e);
    public delegate void CfxOnResourceLoadCompleteEventHandler(object sender, CfxOnResourceLoadCompleteEventArgs e);
    public delegate void CfxOnBeforePopupEventHandler(object sender, CfxOnBeforePopupEventArgs e);
    public delegate void CfxOnBeforeContextMenuEventHandler(object sender, CfxOnBeforeContextMenuEventArgs e);
    public delegate void CfxRunContextMenuEventHandler(object sender, CfxRunContextMenuEventArgs e);
    public delegate void CfxOnBeforeBrowseEventHandler(object sender, CfxOnBeforeBrowseEventArgs e);
    public delegate void CfxOnResourceResponseEventHandler(object sender, CfxOnResourceResponseEventArgs e);
    public delegate void CfxOnOpenUrlfromTabEventHandler(object sender, CfxOnOpenUrlfromTabEventArgs e);
    public delegate void CfxRequestHandlerGetAuthCredentialsEventHandler(object sender, CfxRequestHandlerGetAuthCredentialsEventArgs e);
    public delegate void CfxOnProtocolExecutionEventHandler(object sender, CfxOnProtocolExecutionEventArgs e);
    public delegate void CfxOnLoadStartEventHandler(object sender, CfxOnLoadStartEventArgs e);
    public delegate void CfxOnLoadEndEventHandler(object sender, CfxOnLoadEndEventArgs e);
    public delegate void CfxOnLoadingStateChangeEventHandler(object sender, CfxOnLoadingStateChangeEventArgs e);
    public delegate void CfxOnLoadErrorEventHandler(object sender, CfxOnLoadErrorEventArgs e);
    public delegate void CfxOnTitleChangeEventHandler(object sender, CfxOnTitleChangeEventArgs e);
    public delegate void CfxOnAddressChangeEventHandler(object sender, CfxOnAddressChangeEventArgs e);
    public delegate void CfxOnStatusMessageEventHandler(object sender, CfxOnStatusMessageEventArgs e);
    public delegate void CfxOnFaviconUrlchangeEventHandler(object sender, CfxOnFaviconUrlchangeEventArgs e);
    public delegate void CfxOnFullscreenModeChangeEventHandler(object sender, CfxOnFullscreenModeChangeEventArgs e);
    public delegate void CfxOnKeyEventEventHandler(object sender, CfxOnKeyEventEventArgs e);
    public delegate void CfxOnJsDialogEventHandler(object sender, CfxOnJsDialogEventArgs e);
    public delegate void CfxOnBeforeDownloadEventHandler(object sender, CfxOnBeforeDownloadEventArgs e);
    public delegate void CfxOnDownloadUpdatedEventHandler(object sender, CfxOnDownloadUpdatedEventArgs e);
    public delegate void CfxGetKeyboardHandlerEventHandler(object sender, CfxGetKeyboardHandlerEventArgs e);
    public delegate void CfxWebPluginInfoVisitorVisitEventHandler(object sender, CfxWebPluginInfoVisitorVisitEventArgs e);
    public delegate void CfxStringVisitorVisitEventHandler(object sender, CfxStringVisitorVisitEventArgs e);
    public delegate void CfxSchemeHandlerFactoryCreateEventHandler(object sender, CfxSchemeHandlerFactoryCreateEventArgs e);
    public delegate void CfxOnBeforeCommandLineProcessingEventHandler(CfxOnBeforeCommandLineProcessingEventArgs e);
    public delegate void CfxOnRegisterCustomSchemesEventHandler(CfxOnRegisterCustomSchemesEventArgs e);

    public class CfxProcessRequestEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxProcessRequestEventArgs(CfxRequest request, CfxCallback callback) { Request = request; Callback = callback; }
        public CfxRequest Request { get; }
        public CfxCallback Callback { get; }
    }

    public class CfxGetResponseHeadersEventArgs : CfxEventArgs
    {
        internal CfxGetResponseHeadersEventArgs(CfxResponse response) { Response = response; }
        public CfxResponse Response { get; }
        public long ResponseLength { get; set; }
    }

    public class CfxReadResponseEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxReadResponseEventArgs(IntPtr dataOut, int bytesToRead) { DataOut = dataOut; BytesToRead = bytesToRead; }
        public IntPtr DataOut { get; }
        public int BytesToRead { get; }
        public int BytesRead { get; set; }
    }

    public class CfxGetResourceHandlerEventArgs : CfxReturnEventArgs<CfxResourceHandler>
    {
        internal CfxGetResourceHandlerEventArgs(CfxRequest request) { Request = request; }
        public CfxRequest Request { get; }
    }

    public class CfxOnResourceLoadCompleteEventArgs : CfxEventArgs
    {
        internal CfxOnResourceLoadCompleteEventArgs(CfxRequest request) { Request = request; }
        public CfxRequest Request { get; }
    }

    public class CfxOnBeforePopupEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxOnBeforePopupEventArgs() { }
        public CfxFrame Frame { get; internal set; }
        public string TargetUrl { get; internal set; }
        public bool UserGesture { get; internal set; }
        public CfxWindowOpenDisposition TargetDisposition { get; internal set; }
        public bool NoJavascriptAccess { get; set; }
    }

    public class CfxOnBeforeContextMenuEventArgs : CfxEventArgs
    {
        internal CfxOnBeforeContextMenuEventArgs(CfxMenuModel model) { Model = model; }
        public CfxMenuModel Model { get; }
    }

    public class CfxRunContextMenuEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxRunContextMenuEventArgs(CfxMenuModel model, CfxContextMenuParams @params) { Model = model; Params = @params; }
        public CfxMenuModel Model { get; }
        public CfxContextMenuParams Params { get; }
    }

    public class CfxOnBeforeCommandLineProcessingEventArgs : CfxEventArgs
    {
        internal CfxOnBeforeCommandLineProcessingEventArgs(CfxCommandLine commandLine) { CommandLine = commandLine; }
        public CfxCommandLine CommandLine { get; }
    }

    public class CfxOnRegisterCustomSchemesEventArgs : CfxEventArgs
    {
        internal CfxOnRegisterCustomSchemesEventArgs(CfxSchemeRegistrar registrar) { Registrar = registrar; }
        public CfxSchemeRegistrar Registrar { get; }
    }

    public class CfxOnBeforeBrowseEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxOnBeforeBrowseEventArgs(CfxFrame frame, CfxRequest request) { Frame = frame; Request = request; }
        public CfxFrame Frame { get; }
        public CfxRequest Request { get; }
    }

    public class CfxOnResourceResponseEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxOnResourceResponseEventArgs(CfxRequest request) { Request = request; }
        public CfxRequest Request { get; }
    }

    public class CfxOnOpenUrlfromTabEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxOnOpenUrlfromTabEventArgs() { }
        public string TargetUrl { get; internal set; }
        public bool UserGesture { get; internal set; }
    }

    public class CfxRequestHandlerGetAuthCredentialsEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxRequestHandlerGetAuthCredentialsEventArgs() { }
        public string Host { get; internal set; }
        public string Realm { get; internal set; }
        public bool IsProxy { get; internal set; }
        public CfxAuthCallback Callback { get; internal set; }
    }

    public class CfxOnProtocolExecutionEventArgs : CfxEventArgs
    {
        internal CfxOnProtocolExecutionEventArgs(string url) { Url = url; }
        public string Url { get; }
        public bool AllowOsExecution { get; set; }
    }

    public class CfxOnLoadStartEventArgs : CfxEventArgs
    {
        internal CfxOnLoadStartEventArgs(CfxBrowser browser, CfxFrame frame) { Browser = browser; Frame = frame; }
        public CfxBrowser Browser { get; }
        public CfxFrame Frame { get; }
    }

    public class CfxOnLoadEndEventArgs : CfxEventArgs
    {
        internal CfxOnLoadEndEventArgs(CfxBrowser browser, CfxFrame frame, int httpStatusCode) { Browser = browser; Frame = frame; HttpStatusCode = httpStatusCode; }
        public CfxBrowser Browser { get; }
        public CfxFrame Frame { get; }
        public int HttpStatusCode { get; }
    }

    public class CfxOnLoadingStateChangeEventArgs : CfxEventArgs
    {
        internal CfxOnLoadingStateChangeEventArgs(CfxBrowser browser, bool isLoading, bool canGoBack, bool canGoForward)
        { Browser = browser; IsLoading = isLoading; CanGoBack = canGoBack; CanGoForward = canGoForward; }
        public CfxBrowser Browser { get; }
        public bool IsLoading { get; }
        public bool CanGoBack { get; }
        public bool CanGoForward { get; }
    }

    public class CfxOnLoadErrorEventArgs : CfxEventArgs
    {
        internal CfxOnLoadErrorEventArgs(CfxFrame frame, CfxErrorCode errorCode, string errorText, string failedUrl)
        { Frame = frame; ErrorCode = errorCode; ErrorText = errorText; FailedUrl = failedUrl; }
        public CfxFrame Frame { get; }
        public CfxErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class CfxOnTitleChangeEventArgs : CfxEventArgs
    {
        internal CfxOnTitleChangeEventArgs(string title) { Title = title; }
        public string Title { get; }
    }

    public class CfxOnAddressChangeEventArgs : CfxEventArgs
    {
        internal CfxOnAddressChangeEventArgs(CfxFrame frame, string url) { Frame = frame; Url = url; }
        public CfxFrame Frame { get; }
        public string Url { get; }
    }

    public class CfxOnStatusMessageEventArgs : CfxEventArgs
    {
        internal CfxOnStatusMessageEventArgs() { }
        public string Value { get; internal set; }
    }

    public class CfxOnFaviconUrlchangeEventArgs : CfxEventArgs
    {
        internal CfxOnFaviconUrlchangeEventArgs() { }
        public string[] IconUrls { get; internal set; }
    }

    public class CfxOnFullscreenModeChangeEventArgs : CfxEventArgs
    {
        internal CfxOnFullscreenModeChangeEventArgs() { }
        public bool Fullscreen { get; internal set; }
    }

    public class CfxOnKeyEventEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxOnKeyEventEventArgs(CfxKeyEvent @event) { Event = @event; }
        public CfxKeyEvent Event { get; }
    }

    public class CfxOnJsDialogEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxOnJsDialogEventArgs() { }
        public CfxJsDialogCallback Callback { get; } = new CfxJsDialogCallback();
    }

    public class CfxOnBeforeDownloadEventArgs : CfxEventArgs
    {
        internal CfxOnBeforeDownloadEventArgs(CfxDownloadItem item, string suggestedName, CfxBeforeDownloadCallback callback)
        { DownloadItem = item; SuggestedName = suggestedName; Callback = callback; }
        public CfxDownloadItem DownloadItem { get; }
        public string SuggestedName { get; }
        public CfxBeforeDownloadCallback Callback { get; }
    }

    public class CfxOnDownloadUpdatedEventArgs : CfxEventArgs
    {
        internal CfxOnDownloadUpdatedEventArgs(CfxDownloadItem item, CfxDownloadItemCallback callback) { DownloadItem = item; Callback = callback; }
        public CfxDownloadItem DownloadItem { get; }
        public CfxDownloadItemCallback Callback { get; }
    }

    public class CfxGetKeyboardHandlerEventArgs : CfxEventArgs
    {
        internal CfxGetKeyboardHandlerEventArgs() { }
    }

    public class CfxWebPluginInfoVisitorVisitEventArgs : CfxReturnEventArgs<bool>
    {
        internal CfxWebPluginInfoVisitorVisitEventArgs() { }
        public CfxWebPluginInfo Info { get; internal set; }
        public int Count { get; internal set; }
        public int Total { get; internal set; }
    }

    public class CfxStringVisitorVisitEventArgs : CfxEventArgs
    {
        internal CfxStringVisitorVisitEventArgs(string @string) { String = @string; }
        public string String { get; }
    }

    public class CfxSchemeHandlerFactoryCreateEventArgs : CfxReturnEventArgs<CfxResourceHandler>
    {
        internal CfxSchemeHandlerFactoryCreateEventArgs(CfxRequest request) { Request = request; }
        public CfxRequest Request { get; }
    }
}

// Stand-in for ChromiumFX's render-process side (namespaces Chromium.Remote, Chromium.Remote.Event): V8 values and the
// render-process handler. No render process or script engine exists; values are only held.
using System;
using System.Collections.Generic;
using Chromium.Remote.Event;

namespace Chromium.Remote
{
    public class CfrV8Value
    {
        readonly object value;
        readonly Dictionary<string, CfrV8Value> members = new Dictionary<string, CfrV8Value>();
        CfrV8Value(object value) { this.value = value; }
        public static CfrV8Value CreateArray(int length) => new CfrV8Value(new CfrV8Value[length]);
        public static CfrV8Value CreateString(string value) => new CfrV8Value(value);
        public string StringValue => value as string;
        public int IntValue => value is int i ? i : 0;
        public bool BoolValue => value is bool b && b;
        public CfrV8Value GetValue(string key) => members.TryGetValue(key, out var v) ? v : null;
        public override string ToString() => value as string ?? base.ToString();
    }

    public class CfrRenderProcessHandler
    {
        internal CfrRenderProcessHandler() { }
        public event CfrOnRenderThreadCreatedEventHandler OnRenderThreadCreated;
        public event CfrOnBrowserCreatedEventHandler OnBrowserCreated;
        public event CfrOnBrowserDestroyedEventHandler OnBrowserDestroyed;
        internal void Raise(CfrOnRenderThreadCreatedEventArgs e) => OnRenderThreadCreated?.Invoke(this, e);
        internal void Raise(CfrOnBrowserCreatedEventArgs e) => OnBrowserCreated?.Invoke(this, e);
        internal void Raise(CfrOnBrowserDestroyedEventArgs e) => OnBrowserDestroyed?.Invoke(this, e);
    }
}

namespace Chromium.Remote.Event
{
    public delegate void CfrV8HandlerExecuteEventHandler(object sender, CfrV8HandlerExecuteEventArgs e);
    public delegate void CfrOnRenderThreadCreatedEventHandler(object sender, CfrOnRenderThreadCreatedEventArgs e);
    public delegate void CfrOnBrowserCreatedEventHandler(object sender, CfrOnBrowserCreatedEventArgs e);
    public delegate void CfrOnBrowserDestroyedEventHandler(object sender, CfrOnBrowserDestroyedEventArgs e);
    public delegate void CfrOnContextCreatedEventHandler(object sender, CfrOnContextCreatedEventArgs e);

    public class CfrV8HandlerExecuteEventArgs : EventArgs
    {
        internal object ReturnValue;
        internal CfrV8HandlerExecuteEventArgs(CfrV8Value[] arguments) { Arguments = arguments; }
        public CfrV8Value[] Arguments { get; }
        public void SetReturnValue(CfrV8Value value) { ReturnValue = value; }
        public void SetReturnValue(string value) { ReturnValue = value; }
        public void SetReturnValue(bool value) { ReturnValue = value; }
    }

    public class CfrOnRenderThreadCreatedEventArgs : EventArgs { internal CfrOnRenderThreadCreatedEventArgs() { } }
    public class CfrOnBrowserCreatedEventArgs : EventArgs { internal CfrOnBrowserCreatedEventArgs() { } }
    public class CfrOnBrowserDestroyedEventArgs : EventArgs { internal CfrOnBrowserDestroyedEventArgs() { } }
    public class CfrOnContextCreatedEventArgs : EventArgs { internal CfrOnContextCreatedEventArgs() { } }
}

// Browser-engine stand-in (stubs/): a plain replacement for the renderer that Mono's
// System.Windows.Forms.WebBrowser needs, built on AngleSharp, AngleSharp.Js and AngleSharp.Io.
// Mono loads it when MONO_BROWSER_ENGINE=webkit:
//   Assembly.LoadWithPartialName("mono-webkit").CreateInstance("Mono.WebKit.WebBrowser")
// Every http and https request goes to the portal replacement named by VELVODOR_PORTAL
// (for example http://127.0.0.1:8765); the page keeps its own URL, and the portal learns the
// original host from the X-Forwarded-Host header.
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AngleSharp;
using AngleSharp.Browser;
using AngleSharp.Io;
using AngleSharp.Scripting;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;
using ASD = AngleSharp.Dom;
using Exception = System.Exception;

namespace Mono.WebKit
{
    internal static class T
    {
        public static Exception NS([CallerMemberName] string m = null) { return new NotSupportedException("mono-webkit: " + m); }
    }

    public class WebBrowser : IWebBrowser
    {
        internal static readonly ConditionalWeakTable<IBrowsingContext, WebBrowser> ByContext = new ConditionalWeakTable<IBrowsingContext, WebBrowser>();
        internal IBrowsingContext Ctx;
        internal JsScriptingService Js;
        internal Control Host;
        internal Document Current;
        readonly Navigation nav;

        public WebBrowser() { nav = new Navigation(this); }

        static WebBrowser()
        {
            AngleSharp.MonoWebKit.Marker.External = w => Of(w)?.External;
            AngleSharp.MonoWebKit.Marker.Post = (w, a) => Of(w).Post(a);
        }

        static WebBrowser Of(AngleSharp.Dom.IWindow w)
        {
            WebBrowser b;
            var ctx = w?.Document?.Context;
            return ctx != null && ByContext.TryGetValue(ctx, out b) ? b : null;
        }

        /// <summary>window.external: the host's ObjectForScripting, whose calls run on the UI thread.</summary>
        internal object External => (Host as System.Windows.Forms.WebBrowser)?.ObjectForScripting;

        public bool Load(IntPtr handle, int width, int height)
        {
            Host = Control.FromHandle(handle);
            var portal = new Uri(Environment.GetEnvironmentVariable("VELVODOR_PORTAL") ?? "http://127.0.0.1:8765");
            var cfg = Configuration.Default
                .WithOnly<INavigationHandler>(ctx => new NavHandler(ctx, this))
                .WithDefaultLoader(new LoaderOptions { IsResourceLoadingEnabled = true })
                .WithDefaultCookies()
                .With(new AngleSharp.MonoWebKit.Marker()) // makes AngleSharp.Js scan AngleSharp.MonoWebKit.dll
                .WithJs()
                .WithRequesters(new PortalHandler(portal)); // AngleSharp.Io: brings XMLHttpRequest into scripts
            Ctx = BrowsingContext.New(cfg);
            Js = Ctx.GetService<JsScriptingService>();
            ByContext.Add(Ctx, this);
            return true;
        }

        /// <summary>Runs a callback on the UI thread of the host control.</summary>
        internal void Post(Action a)
        {
            Host.BeginInvoke((Action)(() =>
            {
                try { a(); }
                catch (Exception e) { Console.Error.WriteLine("mono-webkit: " + e); }
            }));
        }

        internal void Start(string url)
        {
            Ctx.OpenAsync(url).ContinueWith(t =>
            {
                if (t.IsFaulted) Console.Error.WriteLine("mono-webkit: navigation failed: " + t.Exception.GetBaseException().Message);
            });
        }

        internal void RaiseStarted(string url) { loadStarted?.Invoke(this, new LoadStartedEventArgs(url, "")); }
        // IE exposes named forms as document.NAME and their named controls as form.NAME; AngleSharp does not.
        const string Shim = "(function(){function d(o,n,x){if(n&&!(n in o))Object.defineProperty(o,n,{configurable:true,get:function(){return x;}});}" +
            "var f=document.forms;for(var i=0;i<f.length;i++){d(document,f[i].getAttribute('name'),f[i]);" +
            "for(var j=0;j<f[i].elements.length;j++)d(f[i],f[i].elements[j].getAttribute('name'),f[i].elements[j]);}})();";
        internal void RaiseFinished(ASD.IDocument doc)
        {
            Script.Run(this, doc, Shim, null);
            Current = new Document(this, doc);
            // LoadCommited is raised only after the whole document has loaded, just before
            // LoadFinished, whereas a renderer commits earlier in the load.
            loadCommited?.Invoke(this, new LoadCommitedEventArgs(doc.Url));
            loadFinished?.Invoke(this, new LoadFinishedEventArgs(doc.Url));
        }

        // ---- IWebBrowser
        public bool Initialized => Ctx != null;
        /// <summary>
        /// No window object is given, unlike a renderer.
        /// </summary>
        public IWindow Window => null;
        public IDocument Document => Current;
        public bool Offline { get => false; set { } }
        public INavigation Navigation => nav;

        /// <summary>
        /// Of this interface's events, only LoadStarted, LoadCommited and LoadFinished are ever
        /// raised. The others drop their handlers, so no Alert, NavigationRequested,
        /// CreateNewWindow or key and mouse event is raised, and a navigation cannot be cancelled
        /// or redirected through them.
        /// </summary>
        public event NodeEventHandler KeyDown { add { } remove { } }
        public event NodeEventHandler KeyPress { add { } remove { } }
        public event NodeEventHandler KeyUp { add { } remove { } }
        public event NodeEventHandler MouseClick { add { } remove { } }
        public event NodeEventHandler MouseDoubleClick { add { } remove { } }
        public event NodeEventHandler MouseDown { add { } remove { } }
        public event NodeEventHandler MouseEnter { add { } remove { } }
        public event NodeEventHandler MouseLeave { add { } remove { } }
        public event NodeEventHandler MouseMove { add { } remove { } }
        public event NodeEventHandler MouseUp { add { } remove { } }
        public event EventHandler Focus { add { } remove { } }
        public event CreateNewWindowEventHandler CreateNewWindow { add { } remove { } }
        public event AlertEventHandler Alert { add { } remove { } }
        LoadStartedEventHandler loadStarted; LoadCommitedEventHandler loadCommited; LoadFinishedEventHandler loadFinished;
        public event LoadStartedEventHandler LoadStarted { add { loadStarted += value; } remove { loadStarted -= value; } }
        public event LoadCommitedEventHandler LoadCommited { add { loadCommited += value; } remove { loadCommited -= value; } }
        public event ProgressChangedEventHandler ProgressChanged { add { } remove { } }
        public event LoadFinishedEventHandler LoadFinished { add { loadFinished += value; } remove { loadFinished -= value; } }
        public event StatusChangedEventHandler StatusChanged { add { } remove { } }
        public event SecurityChangedEventHandler SecurityChanged { add { } remove { } }
        public event ContextMenuEventHandler ContextMenuShown { add { } remove { } }
        public event NavigationRequestedEventHandler NavigationRequested { add { } remove { } }

        public void Shutdown() { Ctx?.Dispose(); }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        /// <summary>
        /// Nothing is drawn, and each Render overload throws where a renderer would display the
        /// given content.
        /// </summary>
        public void Render(byte[] data) { throw T.NS(); }
        public void Render(string html) { throw T.NS(); }
        public void Render(string html, string uri, string contentType) { throw T.NS(); }
        public void ExecuteScript(string script) { Current?.InvokeScript(script); }
    }

    internal sealed class Navigation : INavigation
    {
        readonly WebBrowser b;
        public Navigation(WebBrowser b) { this.b = b; }
        /// <summary>
        /// No history is kept, so going back or forward is never possible, and Back, Forward and Go
        /// with an index throw.
        /// </summary>
        public bool CanGoBack => false;
        public bool CanGoForward => false;
        public int HistoryCount => 0;
        public bool Back() { throw T.NS(); }
        public bool Forward() { throw T.NS(); }
        public void Home() { throw T.NS(); }
        // Mono's Control.OnEnabledChanged calls WebBrowser.Refresh(), which lands here, each time a
        // modal dialog disables or enables the form; a renderer would only repaint, so no reload.
        public void Reload() { }
        public void Reload(ReloadOption option) { }
        /// <summary>
        /// Stop does nothing, so a navigation that is under way still finishes and raises its load
        /// events.
        /// </summary>
        public void Stop() { }
        public void Go(int index) { throw T.NS(); }
        public void Go(int index, bool relative) { throw T.NS(); }
        public void Go(string url) { b.Start(url); }
        public void Go(string url, LoadFlags flags) { b.Start(url); }
    }

    // Every navigation (Navigate(), form.submit(), link click, location=...) of the context comes here.
    internal sealed class NavHandler : INavigationHandler
    {
        readonly IBrowsingContext ctx; readonly WebBrowser b;
        public NavHandler(IBrowsingContext ctx, WebBrowser b) { this.ctx = ctx; this.b = b; }
        public bool SupportsProtocol(string protocol) => protocol == "http" || protocol == "https" || protocol == "about";

        public async Task<ASD.IDocument> NavigateAsync(DocumentRequest request, CancellationToken cancel)
        {
            var url = request.Target.Href;
            b.Post(() => b.RaiseStarted(url));
            ASD.IDocument doc;
            if (request.Target.Scheme == "about")
                doc = await ctx.OpenAsync(r => r.Address(url).Content(""), cancel).ConfigureAwait(false);
            else
            {
                var dl = ctx.GetService<IDocumentLoader>().FetchAsync(request);
                using (cancel.Register(dl.Cancel))
                using (var resp = await dl.Task.ConfigureAwait(false))
                    doc = await ctx.OpenAsync(resp, cancel).ConfigureAwait(false);
            }
            b.Post(() => b.RaiseFinished(doc));
            return doc;
        }
    }

    /// <summary>Sends each request to the portal replacement, keeping the page's own host in X-Forwarded-Host.</summary>
    internal sealed class PortalHandler : DelegatingHandler
    {
        readonly Uri portal;
        public PortalHandler(Uri portal) : base(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { this.portal = portal; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancel)
        {
            var original = request.RequestUri;
            request.Headers.TryAddWithoutValidation("X-Forwarded-Host", original.Host);
            request.RequestUri = new Uri(portal, original.PathAndQuery);
            var response = await base.SendAsync(request, cancel).ConfigureAwait(false);
            request.RequestUri = original;
            return response;
        }
    }
}

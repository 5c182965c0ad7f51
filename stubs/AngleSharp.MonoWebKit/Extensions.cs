// Part of the browser-engine stand-in (stubs/): DOM extensions that IE pages and the program rely
// on and AngleSharp lacks. The assembly's name starts with "AngleSharp", as AngleSharp.Js only
// scans such assemblies.
using System;
using System.Linq;
using AngleSharp.Attributes;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Jint.Native;
using Jint.Runtime.Interop;

namespace AngleSharp.MonoWebKit
{
    /// <summary>Registered as a context service only so that AngleSharp.Js scans this assembly.</summary>
    public sealed class Marker
    {
        /// <summary>Set by the engine: window -> WebBrowser.ObjectForScripting.</summary>
        public static Func<IWindow, object> External = _ => null;
        /// <summary>Set by the engine: runs a call on the UI thread of the window's browser.</summary>
        public static Action<IWindow, Action> Post = (w, a) => a();
    }

    /// <summary>window.external (IE) for page scripts.</summary>
    [DomExposed("Window")]
    [DomExposed("GlobalEventHandlers")] // Mono: AngleSharp.Js names the Window shape "GlobalEventHandlers" (interface order differs)
    public static class WindowExternal
    {
        /// <summary>
        /// A script object with one function per public method of ObjectForScripting. Scripts call
        /// it from thread-pool threads, so each call is posted to the UI thread.
        /// </summary>
        [DomName("external")]
        [DomAccessor(Accessors.Getter)]
        public static object GetExternal(this IWindow window)
        {
            var o = Marker.External(window);
            var js = window.Document?.Context?.GetService<AngleSharp.Scripting.JsScriptingService>();
            if (o == null || js == null)
                return null;
            var engine = js.GetOrCreateJint(window.Document);
            var obj = new JsObject(engine);
            foreach (var m in o.GetType().GetMethods().Where(x => x.DeclaringType != typeof(object)))
            {
                var method = m;
                obj.Set(method.Name, new ClrFunction(engine, method.Name, (self, args) =>
                {
                    var values = args.Select(a => a.ToObject()).Take(method.GetParameters().Length).ToArray();
                    Marker.Post(window, () => method.Invoke(o, values));
                    return JsValue.Undefined;
                }));
            }
            return obj;
        }
    }

    /// <summary>IE's innerText, which AngleSharp lacks (approximated by textContent).</summary>
    [DomExposed("HTMLElement")]
    [DomExposed("GlobalEventHandlers")] // Mono: AngleSharp.Js names the HTMLElement shape "GlobalEventHandlers"
    public static class InnerTextExtension
    {
        [DomName("innerText")]
        [DomAccessor(Accessors.Getter)]
        public static string GetInnerText(this IHtmlElement e) => e.TextContent;

        [DomName("innerText")]
        [DomAccessor(Accessors.Setter)]
        public static void SetInnerText(this IHtmlElement e, string value) => e.TextContent = value;
    }
}

// Part of the browser-engine stand-in (see WebBrowser.cs): Mono.WebBrowser.DOM wrappers over the AngleSharp DOM.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Js;
using Mono.WebBrowser.DOM;
using ASD = AngleSharp.Dom;
using INode = Mono.WebBrowser.DOM.INode;
using IElement = Mono.WebBrowser.DOM.IElement;
using IDocument = Mono.WebBrowser.DOM.IDocument;
using IWindow = Mono.WebBrowser.DOM.IWindow;
using NodeType = Mono.WebBrowser.DOM.NodeType;
using INodeList = Mono.WebBrowser.DOM.INodeList;
using IDocumentType = Mono.WebBrowser.DOM.IDocumentType;

namespace Mono.WebKit
{
    public class Node : INode
    {
        internal readonly ASD.INode N; internal readonly WebBrowser B;
        internal Node(WebBrowser b, ASD.INode n) { B = b; N = n; }

        internal static INode Wrap(WebBrowser b, ASD.INode n) =>
            n == null ? null : n is ASD.IElement e ? new Element(b, e) : n is ASD.IDocument d ? new Document(b, d) : new Node(b, n);
        internal static ASD.INode Un(INode n) => (n as Node)?.N;
        // IE (IE7 mode) has no whitespace text nodes and HtmlElement casts siblings to IElement: walk elements only.
        static ASD.INode El(ASD.INode n, Func<ASD.INode, ASD.INode> step) { while (n != null && !(n is ASD.IElement)) n = step(n); return n; }

        /// <summary>
        /// Attributes throws NotSupportedException through T.NS, whereas a real renderer's node
        /// returns its attribute collection.
        /// </summary>
        public IAttributeCollection Attributes => throw T.NS();
        public INodeList ChildNodes { get { return new Coll(N.ChildNodes.OfType<ASD.IElement>().Select(x => (IElement)new Element(B, x))); } }
        public INode FirstChild { get { return Wrap(B, El(N.FirstChild, x => x.NextSibling)); } }
        public INode LastChild { get { return Wrap(B, El(N.LastChild, x => x.PreviousSibling)); } }
        public string LocalName => N.NodeName.ToLowerInvariant();
        public INode Next { get { return Wrap(B, El(N.NextSibling, x => x.NextSibling)); } }
        public INode Previous { get { return Wrap(B, El(N.PreviousSibling, x => x.PreviousSibling)); } }
        public virtual IDocument Owner { get { return new Document(B, N.Owner); } }
        // the root element's parent is the document, which is no IElement: HtmlElement.Parent casts, so answer null
        public INode Parent { get { return N.Parent is ASD.IElement p ? new Element(B, p) : null; } }
        public NodeType Type => (NodeType)(int)N.NodeType;
        public string Value { get => N.NodeValue; set => N.NodeValue = value; }
        public IntPtr AccessibleObject => IntPtr.Zero;
        /// <summary>
        /// Handlers added to these node events are discarded and never called, unlike a rendering
        /// engine's node, which raises them on clicks, keys, mouse moves and focus changes.
        /// </summary>
        public event NodeEventHandler Click { add { } remove { } }
        public event NodeEventHandler DoubleClick { add { } remove { } }
        public event NodeEventHandler KeyDown { add { } remove { } }
        public event NodeEventHandler KeyPress { add { } remove { } }
        public event NodeEventHandler KeyUp { add { } remove { } }
        public event NodeEventHandler MouseDown { add { } remove { } }
        public event NodeEventHandler MouseEnter { add { } remove { } }
        public event NodeEventHandler MouseLeave { add { } remove { } }
        public event NodeEventHandler MouseMove { add { } remove { } }
        public event NodeEventHandler MouseOver { add { } remove { } }
        public event NodeEventHandler MouseUp { add { } remove { } }
        public event NodeEventHandler OnFocus { add { } remove { } }
        public event NodeEventHandler OnBlur { add { } remove { } }
        public INode InsertBefore(INode newChild, INode refChild) { return Wrap(B, N.InsertBefore(Un(newChild), Un(refChild))); }
        public INode ReplaceChild(INode newChild, INode oldChild) { return Wrap(B, N.ReplaceChild(Un(newChild), Un(oldChild))); }
        public INode RemoveChild(INode child) { return Wrap(B, N.RemoveChild(Un(child))); }
        public INode AppendChild(INode child) { return Wrap(B, N.AppendChild(Un(child))); }
        public void FireEvent(string eventName) { Script.Run(B, N.Owner ?? (ASD.IDocument)N, "__mwkT.dispatchEvent(new Event('" + eventName.Replace("on", "") + "'))", N); }
        public override bool Equals(object obj) => obj is Node o && ReferenceEquals(o.N, N);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(N);
        public void AttachEventHandler(string eventName, EventHandler handler) { throw T.NS(); }
        public void DetachEventHandler(string eventName, EventHandler handler) { throw T.NS(); }
        public void AttachEventHandler(string eventName, Delegate handler) { throw T.NS(); }
        public void DetachEventHandler(string eventName, Delegate handler) { throw T.NS(); }
    }

    public class Element : Node, IElement
    {
        internal ASD.IElement E => (ASD.IElement)N;
        internal Element(WebBrowser b, ASD.IElement e) : base(b, e) { }
        // HtmlElement.InvokeMember(name) calls element.Owner.InvokeScript("eval ('name()');"): give it a document that knows the element.
        public override IDocument Owner { get { return new Document(B, E.Owner, E); } }
        public IElementCollection All { get { return new Coll(E.QuerySelectorAll("*").Select(x => (IElement)new Element(B, x))); } }
        public IElementCollection Children { get { return new Coll(E.Children.Select(x => (IElement)new Element(B, x))); } }
        /// <summary>
        /// No layout is done, so these sizes and offsets are fixed at 0 and the scroll setters
        /// ignore their value; a real renderer reports the laid-out sizes and scroll positions.
        /// </summary>
        public int ClientWidth => 0; public int ClientHeight => 0; public int ScrollHeight => 0; public int ScrollWidth => 0;
        public int ScrollLeft { get => 0; set { } }
        public int ScrollTop { get => 0; set { } }
        public int OffsetHeight => 0; public int OffsetWidth => 0; public int OffsetLeft => 0; public int OffsetTop => 0;
        /// <summary>
        /// OffsetParent is always null here, because no layout is done.
        /// </summary>
        public IElement OffsetParent => null;
        // IE answers null for an element without text
        public string InnerText { get { var t = E.TextContent; return t == "" ? null : t; } set { E.TextContent = value; } }
        public string InnerHTML { get { return E.InnerHtml; } set { E.InnerHtml = value; } }
        /// <summary>
        /// Setting OuterText throws here, while IE replaces the element with the given text.
        /// </summary>
        public string OuterText { get => E.TextContent; set => throw T.NS(); }
        public string OuterHTML { get { return E.OuterHtml; } set { E.OuterHtml = value; } }
        public string Style { get => E.GetAttribute("style") ?? ""; set => E.SetAttribute("style", value); }
        public int TabIndex { get => 0; set { } }
        public string TagName { get { return E.TagName; } }
        public bool Disabled { get => E.HasAttribute("disabled"); set { if (value) E.SetAttribute("disabled", ""); else E.RemoveAttribute("disabled"); } }
        public Stream ContentStream => null;
        public IElement AppendChild(IElement child) { return (IElement)Wrap(B, E.AppendChild(Un(child))); }
        /// <summary>
        /// Blur and Focus do nothing here, so focus does not move and no focus or blur events fire.
        /// </summary>
        public void Blur() { }
        public void Focus() { }
        public bool HasAttribute(string name) { return E.HasAttribute(name); }
        // IE semantics: "" for a missing attribute, live value for value/checked
        public string GetAttribute(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "value": if (E is IHtmlInputElement i) return i.Value; if (E is IHtmlSelectElement s) return s.Value; if (E is IHtmlTextAreaElement t) return t.Value; break;
                case "checked": if (E is IHtmlInputElement c) return c.IsChecked ? "True" : "False"; break;
                case "classname": name = "class"; break;
                case "href": if (E is IHtmlAnchorElement a) return a.Href; break; // IE: absolute
                case "id": if (!E.HasAttribute("id")) return E.GetAttribute("name") ?? ""; break; // IE collections match names too
            }
            return E.GetAttribute(name) ?? "";
        }
        public void SetAttribute(string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "selected": if (E is IHtmlOptionElement o) { o.IsSelected = value != ""; return; } break; // IE sets the property
                case "value": if (E is IHtmlInputElement i) { i.Value = value; return; } if (E is IHtmlSelectElement s) { s.Value = value; return; } if (E is IHtmlTextAreaElement t) { t.Value = value; return; } break;
                case "classname": name = "class"; break;
            }
            E.SetAttribute(name, value);
        }
        public IElementCollection GetElementsByTagName(string id) { return new Coll(E.GetElementsByTagName(id).Select(x => (IElement)new Element(B, x))); }
        public void ScrollIntoView(bool alignWithTop) { }
    }

    public class Document : Node, IDocument
    {
        internal ASD.IDocument D => (ASD.IDocument)N;
        readonly ASD.IElement target; // set when reached through IElement.Owner
        internal Document(WebBrowser b, ASD.IDocument d, ASD.IElement target = null) : base(b, d) { this.target = target; }
        public override IDocument Owner => this;
        IElement W(ASD.IElement e) => e == null ? null : new Element(B, e);
        Coll C(IEnumerable<ASD.IElement> es) => new Coll(es.Select(x => (IElement)new Element(B, x)));
        public IElement Active => W(D.ActiveElement);
        public string ActiveLinkColor { get => ""; set { } }
        public IElementCollection Anchors => C(D.Anchors);
        public IElementCollection Applets => C(Enumerable.Empty<ASD.IElement>());
        public string Background { get => ""; set { } }
        public string BackColor { get => ""; set { } }
        public IElement Body { get { return W(D.Body); } }
        public string Charset { get => D.CharacterSet; set { } }
        public string Cookie { get { return D.Cookie; } set { D.Cookie = value; } }
        public IElement DocumentElement { get { return W(D.DocumentElement); } }
        public IDocumentType DocType => null;
        public string Domain => D.Domain;
        public string ForeColor { get => ""; set { } }
        public IElementCollection Forms { get { return C(D.Forms); } }
        public IElementCollection Images => C(D.Images);
        public IDOMImplementation Implementation => throw T.NS();
        public string LinkColor { get => ""; set { } }
        public IElementCollection Links => C(D.Links);
        public IStylesheetList Stylesheets => throw T.NS();
        public string Title { get { return D.Title; } set { D.Title = value; } }
        public string Url { get { return D.Url; } }
        public string VisitedLinkColor { get => ""; set { } }
        /// <summary>
        /// This document has no window object, unlike a renderer's document.
        /// </summary>
        public IWindow Window => null;
        public event EventHandler LoadStopped { add { } remove { } }
        public IAttribute CreateAttribute(string name) { throw T.NS(); }
        public IElement CreateElement(string tagName) { return W(D.CreateElement(tagName)); }
        public IElement GetElementById(string id) { return W(D.GetElementById(id)); }
        /// <summary>
        /// No hit testing is done, so every point gives null rather than the element drawn there.
        /// </summary>
        public IElement GetElement(int x, int y) => null;
        public IElementCollection GetElementsByTagName(string id) { return C(D.GetElementsByTagName(id)); }
        public void Write(string text) { D.Write(text); }
        public string InvokeScript(string script) { return Script.Invoke(B, D, target, script); }
    }

    public sealed class Coll : IElementCollection
    {
        readonly List<IElement> l;
        public Coll(IEnumerable<IElement> es) { l = es.ToList(); }
        /// <summary>
        /// The list is copied once in the constructor, so later DOM changes do not show in it,
        /// unlike live DOM collections such as children, forms or getElementsByTagName. Every
        /// setter and every method that changes the list throws.
        /// </summary>
        public IElement this[int index] { get => l[index]; set => throw T.NS(); }
        INode INodeList.this[int index] { get => l[index]; set => throw T.NS(); }
        object IList.this[int index] { get => l[index]; set => throw T.NS(); }
        public int Count => l.Count;
        public bool IsReadOnly => true; public bool IsFixedSize => true;
        public object SyncRoot => this; public bool IsSynchronized => false;
        public int Add(object value) => throw T.NS();
        public void Clear() => throw T.NS();
        public bool Contains(object value) => l.Contains(value as IElement);
        public int IndexOf(object value) => l.IndexOf(value as IElement);
        public void Insert(int index, object value) => throw T.NS();
        public void Remove(object value) => throw T.NS();
        public void RemoveAt(int index) => throw T.NS();
        public void CopyTo(Array array, int index) => ((ICollection)l).CopyTo(array, index);
        public IEnumerator GetEnumerator() { return l.GetEnumerator(); }
        public override int GetHashCode() => base.GetHashCode();
    }

    internal static class Script
    {
        static readonly Regex Call = new Regex(@"^eval \('(?<name>[^(]*)\((?<args>.*)\)'\);$", RegexOptions.Singleline);
        static readonly Regex ExecArgs = new Regex(@"^""(?<code>.*)""\s*,\s*""(?<lang>[^""]*)""$", RegexOptions.Singleline);
        static readonly Regex ExecArg1 = new Regex(@"^""(?<code>.*)""$", RegexOptions.Singleline);

        // Mono sends "eval ('NAME(ARG,...)');" with string args wrapped in "..." unescaped.
        public static string Invoke(WebBrowser b, ASD.IDocument doc, ASD.IElement target, string s)
        {
            var m = Call.Match(s);
            if (!m.Success) return Str(Run(b, doc, s, null));
            string name = m.Groups["name"].Value.Trim(), args = m.Groups["args"].Value;
            if (target != null && Str(Run(b, doc, "typeof __mwkT['" + name + "']", target)) == "function")
                return Str(Run(b, doc, "__mwkT['" + name + "'](" + args + ")", target));
            if (name == "execScript" || name == "eval")
            {
                var a = ExecArgs.Match(args); if (!a.Success) a = ExecArg1.Match(args);
                Run(b, doc, a.Success ? a.Groups["code"].Value : args, null);
                return null; // IE's execScript returns nothing
            }
            return Str(Run(b, doc, name + "(" + args + ")", null));
        }

        public static object Run(WebBrowser b, ASD.IDocument doc, string code, ASD.INode target)
        {
            if (target != null) b.Js.GetOrCreateJint(doc).SetValue("__mwkT", (object)target);
            try { return doc.ExecuteScript(code); }
            catch (Exception e) { return null; }
        }
        // AngleSharp.Js's FromJsValue turns undefined into the string "undefined"; JS objects are not marshalled.
        static string Str(object o)
        {
            if (o == null || (o as string) == "undefined") return null;
            if (o is bool x) return x ? "true" : "false";
            if (o is string || o is double || o is int) return Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
            return null;
        }
    }
}

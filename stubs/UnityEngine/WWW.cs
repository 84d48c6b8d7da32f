// Stand-in for the Unity engine (UnityEngine.WWW, WWWForm): requests answered by the handler registered for the url's host; other hosts are offline.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }

    public class WWW
    {
        static readonly Dictionary<string, Func<string, Dictionary<string, string>, string>> hosts = new Dictionary<string, Func<string, Dictionary<string, string>, string>>();
        public static void RegisterHost(string host, Func<string, Dictionary<string, string>, string> handler) { hosts[host] = handler; }

        public string url { get; private set; }
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone { get { return true; } }

        public WWW(string url) : this(url, null) { }
        /// <summary>
        /// The handler answers inside the constructor, so isDone is true at once; a Unity WWW
        /// downloads in the background.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            string host = Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.Host : "";
            if (!hosts.TryGetValue(host, out var handler)) { error = "Cannot resolve destination host"; return; }
            try { text = handler(url, form?.fields) ?? ""; }
            catch (Exception e) { error = e.Message; }
        }
    }
}

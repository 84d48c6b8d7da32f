// Stand-in for the Firebase Realtime Database (Firebase.Database): an in-memory JSON tree shared by every reference, with Firebase's ordering, queries and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        readonly JObject holder = new JObject();
        internal readonly List<(Query query, EventHandler<ValueChangedEventArgs> handler, string[] last)> listeners = new List<(Query, EventHandler<ValueChangedEventArgs>, string[])>();

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, ""); }
        }

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(this, path);
        }

        internal void Clear()
        {
            holder.RemoveAll();
            listeners.Clear();
        }

        internal static string[] Split(string path)
        {
            return ("r/" + path).Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        internal JToken Get(string path)
        {
            JToken t = holder;
            foreach (string part in Split(path))
                t = (t as JObject)?[part];
            return t?.DeepClone();
        }

        internal void Set(string path, JToken value)
        {
            string[] parts = Split(path);
            JObject parent = holder;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!(parent[parts[i]] is JObject next))
                    parent[parts[i]] = next = new JObject();
                parent = next;
            }
            value = Clean(value);
            if (value != null)
                parent[parts[parts.Length - 1]] = value;
            else
            {
                parent.Remove(parts[parts.Length - 1]);
                while (!parent.HasValues && parent != holder)
                {
                    JObject up = (JObject)parent.Parent.Parent;
                    parent.Parent.Remove();
                    parent = up;
                }
            }
            foreach (var l in listeners.ToList())
                l.query.Raise(l.handler, l.last);
        }

        static JToken Clean(JToken t)
        {
            if (t is JArray array)
            {
                JObject o = new JObject();
                for (int i = 0; i < array.Count; i++)
                    o[i.ToString()] = array[i];
                t = o;
            }
            if (t is JObject obj)
            {
                JObject result = new JObject();
                foreach (JProperty p in obj.Properties())
                {
                    JToken c = Clean(p.Value);
                    if (c != null)
                        result[p.Name] = c;
                }
                return result.HasValues ? result : null;
            }
            if (t == null || t.Type == JTokenType.Null || t.Type == JTokenType.Undefined)
                return null;
            if (t.Type == JTokenType.Float && (double)t == Math.Floor((double)t) && Math.Abs((double)t) < 9e15)
                return new JValue((long)(double)t);
            return t.DeepClone();
        }

        internal static JToken Parse(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        internal static Task Run(Action action)
        {
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase db;
        internal readonly string path;
        string orderBy;
        int limit = -1;
        double? equalValue;

        internal Query(FirebaseDatabase db, string path)
        {
            this.db = db;
            this.path = string.Join("/", path.Split('/', StringSplitOptions.RemoveEmptyEntries));
        }

        string Spec
        {
            get { return path + "|" + orderBy + "|" + limit + "|" + equalValue; }
        }

        Query Copy()
        {
            return new Query(db, path) { orderBy = orderBy, limit = limit, equalValue = equalValue };
        }

        public Query OrderByChild(string childPath)
        {
            Query q = Copy();
            q.orderBy = childPath;
            return q;
        }

        public Query LimitToLast(int count)
        {
            Query q = Copy();
            q.limit = count;
            return q;
        }

        /// <summary>
        /// Only a double overload exists here, whereas the real SDK also takes string and bool.
        /// </summary>
        public Query EqualTo(double value)
        {
            Query q = Copy();
            q.equalValue = value;
            return q;
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            // Completes at once here, while the real SDK completes after reading from the server
            // or cache.
            return Task.FromResult(Snapshot());
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add
            {
                string[] last = new string[1];
                db.listeners.Add((this, value, last));
                // The handler runs synchronously inside add here, while the real SDK raises the
                // first event later on its own callback.
                Raise(value, last);
            }
            remove
            {
                int i = db.listeners.FindLastIndex(l => l.handler == value && l.query.Spec == Spec);
                if (i >= 0)
                    db.listeners.RemoveAt(i);
            }
        }

        internal void Raise(EventHandler<ValueChangedEventArgs> handler, string[] last)
        {
            DataSnapshot snapshot = Snapshot();
            string json = snapshot.GetRawJsonValue() ?? "";
            if (last[0] == json)
                return;
            last[0] = json;
            handler(this, new ValueChangedEventArgs { Snapshot = snapshot });
        }

        DataSnapshot Snapshot()
        {
            JToken value = db.Get(path);
            string key = path.Length == 0 ? null : path.Substring(path.LastIndexOf('/') + 1);
            if (orderBy == null && limit < 0 && equalValue == null)
                return new DataSnapshot(key, value);
            List<DataSnapshot> children = new DataSnapshot(key, value).Children.ToList();
            children.Sort((a, b) =>
            {
                int c = DataSnapshot.CompareValues(OrderValue(a), OrderValue(b));
                return c != 0 ? c : DataSnapshot.CompareKeys(a.Key, b.Key);
            });
            if (equalValue != null)
                children = children.Where(c => OrderValue(c)?.Type is JTokenType.Integer or JTokenType.Float
                    && (double)OrderValue(c) == equalValue).ToList();
            if (limit >= 0)
                children = children.Skip(Math.Max(0, children.Count - limit)).ToList();
            JObject result = new JObject();
            foreach (DataSnapshot c in children)
                result[c.Key] = c.token;
            return new DataSnapshot(key, result.HasValues ? result : null, children);
        }

        JToken OrderValue(DataSnapshot child)
        {
            return orderBy == null ? null : child.Child(orderBy).token;
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string path) : base(db, path)
        {
        }

        /// <summary>
        /// Path characters are not checked here, while the real SDK throws on '.', '#', '$', '[' or
        /// ']'.
        /// </summary>
        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(db, path + "/" + pathString);
        }

        /// <summary>
        /// The returned task is already complete here, while the real SDK completes it once the
        /// server confirms the write.
        /// </summary>
        public Task SetRawJsonValueAsync(string jsonValue)
        {
            return FirebaseDatabase.Run(() => db.Set(path, FirebaseDatabase.Parse(jsonValue)));
        }

        public Task SetValueAsync(object value)
        {
            return FirebaseDatabase.Run(() => db.Set(path, value == null ? null : JToken.FromObject(value)));
        }

        public Task RemoveValueAsync()
        {
            return FirebaseDatabase.Run(() => db.Set(path, null));
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
    }

    public class DataSnapshot
    {
        internal readonly JToken token;
        readonly List<DataSnapshot> ordered;

        internal DataSnapshot(string key, JToken token, List<DataSnapshot> ordered = null)
        {
            Key = key;
            this.token = token;
            this.ordered = ordered;
        }

        public string Key { get; }

        public object Value
        {
            get { return ToValue(token); }
        }

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                if (ordered != null)
                    return ordered;
                if (!(token is JObject obj))
                    return Enumerable.Empty<DataSnapshot>();
                return obj.Properties().Select(p => new DataSnapshot(p.Name, p.Value)).OrderBy(c => c.Key, Comparer<string>.Create(CompareKeys)).ToList();
            }
        }

        public long ChildrenCount
        {
            get { return Children.Count(); }
        }

        public DataSnapshot Child(string path)
        {
            JToken t = token;
            string key = Key;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                t = (t as JObject)?[part];
                key = part;
            }
            return new DataSnapshot(key, t);
        }

        public bool HasChild(string path)
        {
            return Child(path).token != null;
        }

        public string GetRawJsonValue()
        {
            return token == null ? null : JsonConvert.SerializeObject(Value);
        }

        public override string ToString()
        {
            return "DataSnapshot { key = " + Key + ", value = " + GetRawJsonValue() + " }";
        }

        static object ToValue(JToken t)
        {
            if (t is JObject obj)
            {
                List<JProperty> props = obj.Properties().ToList();
                if (props.All(p => int.TryParse(p.Name, out int i) && i >= 0 && p.Name == i.ToString()))
                {
                    int max = props.Max(p => int.Parse(p.Name));
                    if (2 * props.Count > max + 1)
                    {
                        List<object> list = new List<object>(new object[max + 1]);
                        foreach (JProperty p in props)
                            list[int.Parse(p.Name)] = ToValue(p.Value);
                        return list;
                    }
                }
                return props.ToDictionary(p => p.Name, p => ToValue(p.Value));
            }
            if (t == null)
                return null;
            return t.Type == JTokenType.Integer ? (long)t : ((JValue)t).Value;
        }

        internal static int CompareKeys(string a, string b)
        {
            bool ia = int.TryParse(a, out int na) && a == na.ToString(), ib = int.TryParse(b, out int nb) && b == nb.ToString();
            if (ia && ib)
                return na.CompareTo(nb);
            if (ia != ib)
                return ia ? -1 : 1;
            return string.CompareOrdinal(a, b);
        }

        internal static int CompareValues(JToken a, JToken b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb)
                return ra.CompareTo(rb);
            if (ra == 3)
                return ((double)a).CompareTo((double)b);
            if (ra == 4)
                return string.CompareOrdinal((string)a, (string)b);
            return 0;
        }

        static int Rank(JToken t)
        {
            switch (t?.Type)
            {
                case null: return 0;
                case JTokenType.Boolean: return (bool)t ? 2 : 1;
                case JTokenType.Integer: case JTokenType.Float: return 3;
                case JTokenType.String: return 4;
                default: return 5;
            }
        }
    }
}

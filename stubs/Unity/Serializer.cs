// Stand-in for the Unity engine: its serializer (which fields it keeps, the empty values it gives on add, copies
// for Instantiate) and JsonUtility on top of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    internal static class Serializer
    {
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && !f.FieldType.IsSubclassOf(typeof(Delegate)) && Serializable(f.FieldType))
                        yield return f;
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            // Arrays and lists are accepted when their element type is, checked recursively, so
            // List<List<int>> or int[][] count as serialized here, while Unity's serializer skips
            // nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            return t.IsSerializable;
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Gives every null field that Unity would serialize an empty value, as Unity's serializer does.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType) continue;
                var value = Empty(f.FieldType);
                if (value == null) continue;
                if (!IsList(f.FieldType) && !f.FieldType.IsArray && !(value is string)) FillDefaults(value, depth + 1);
                f.SetValue(target, value);
            }
        }

        private static object Empty(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            return Activator.CreateInstance(t, true);
        }

        /// <summary>Copies the serialized fields, pointing references inside the copied hierarchy at the copies.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
        }

        private static object Copy(object value, Type type, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Events.UnityEventBase _: return Activator.CreateInstance(value.GetType());
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), a.GetType().GetElementType(), map), i);
                    return array;
                case IList list when IsList(value.GetType()):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    var element = value.GetType().GetGenericArguments()[0];
                    foreach (var item in list) copy.Add(Copy(item, element, map));
                    return copy;
            }
            var vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum) return value;
            var clone = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
            if (vt.IsValueType) clone = RuntimeHelpers.GetObjectValue(value);
            CopyFields(value, clone, map);
            return clone;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var type = obj.GetType();
            if (type.IsPrimitive || obj is string || obj is IEnumerable || !(obj is Object || type.IsSerializable)) return "{}";
            var sb = new StringBuilder();
            Write(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object value, bool pretty, int indent)
        {
            string nl = pretty ? "\n" + new string(' ', 4 * (indent + 1)) : "";
            string end = pretty ? "\n" + new string(' ', 4 * indent) : "";
            switch (value)
            {
                // A null field is written as {}, while Unity writes a null Object reference as
                // {"instanceID":0}.
                case null: sb.Append(pretty ? "{}" : "{}"); return;
                case string s: WriteString(sb, s); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case Enum e: sb.Append(System.Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture)); return;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
                case Object o when sb.Length > 0: sb.Append("{\"instanceID\":").Append(o.GetInstanceID()).Append('}'); return;
                case IEnumerable list:
                    sb.Append('[');
                    bool firstItem = true;
                    foreach (var item in list)
                    {
                        if (!firstItem) sb.Append(',');
                        firstItem = false;
                        sb.Append(nl);
                        Write(sb, item, pretty, indent + 1);
                    }
                    if (!firstItem) sb.Append(end);
                    sb.Append(']');
                    return;
            }
            if (value.GetType().IsPrimitive) { sb.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            sb.Append('{');
            bool first = true;
            foreach (var f in Serializer.Fields(value.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(nl);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                Write(sb, f.GetValue(value), pretty, indent + 1);
            }
            if (!first) sb.Append(end);
            sb.Append('}');
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Any type with a parameterless constructor is built here, including MonoBehaviour and
        /// ScriptableObject types. Unity's FromJson refuses those with an ArgumentException and
        /// reads them only through FromJsonOverwrite.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            var target = Activator.CreateInstance(type, true);
            Serializer.FillDefaults(target);
            target = Apply(new Parser(json).Parse() as Dictionary<string, object>, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            Apply(new Parser(json).Parse() as Dictionary<string, object>, objectToOverwrite);

        private static object Apply(Dictionary<string, object> data, object target)
        {
            if (data == null) return target;
            foreach (var f in Serializer.Fields(target.GetType()))
                if (data.TryGetValue(f.Name, out var raw) && Convert(raw, f.FieldType, f.GetValue(target), out var value))
                    f.SetValue(target, value);
            return target;
        }

        private static bool Convert(object raw, Type type, object current, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string)) { value = raw as string; return raw is string; }
                if (type.IsEnum)
                {
                    if (raw is string name) { value = Enum.Parse(type, name, true); return true; }
                    if (raw is double n) { value = Enum.ToObject(type, (long)n); return true; }
                    return false;
                }
                if (type == typeof(bool)) { value = raw; return raw is bool; }
                if (type.IsPrimitive)
                {
                    if (!(raw is double d)) return false;
                    value = System.Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type)) return false;
                if (raw is List<object> items)
                {
                    var element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                    if (element == null) return false;
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (var item in items)
                        list.Add(Convert(item, element, null, out var v) ? v : element.IsValueType ? Activator.CreateInstance(element) : null);
                    if (type.IsArray)
                    {
                        var array = Array.CreateInstance(element, list.Count);
                        list.CopyTo(array, 0);
                        value = array;
                    }
                    else value = list;
                    return true;
                }
                if (raw is Dictionary<string, object> obj)
                {
                    var instance = current ?? Activator.CreateInstance(type, true);
                    if (current == null) Serializer.FillDefaults(instance);
                    value = Apply(obj, instance);
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        private class Parser
        {
            private readonly string s;
            private int i;

            public Parser(string s) { this.s = s ?? ""; }

            /// <summary>
            /// The parser checks no syntax: the ':' and ',' separators are skipped by position, and
            /// malformed or cut-off text ends in an IndexOutOfRange, InvalidCast or Format
            /// exception. Unity's JsonUtility throws an ArgumentException for a parse error.
            /// </summary>
            public object Parse()
            {
                Skip();
                if (i >= s.Length) return null;
                char c = s[i];
                if (c == '{')
                {
                    i++;
                    var d = new Dictionary<string, object>();
                    Skip();
                    if (Peek('}')) { i++; return d; }
                    while (true)
                    {
                        Skip();
                        var key = (string)Parse();
                        Skip(); i++; // ':'
                        d[key] = Parse();
                        Skip();
                        if (s[i++] == '}') return d;
                    }
                }
                if (c == '[')
                {
                    i++;
                    var l = new List<object>();
                    Skip();
                    if (Peek(']')) { i++; return l; }
                    while (true)
                    {
                        l.Add(Parse());
                        Skip();
                        if (s[i++] == ']') return l;
                    }
                }
                if (c == '"') return ParseString();
                if (s.Substring(i).StartsWith("true")) { i += 4; return true; }
                if (s.Substring(i).StartsWith("false")) { i += 5; return false; }
                if (s.Substring(i).StartsWith("null")) { i += 4; return null; }
                int start = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                return double.Parse(s.Substring(start, i - start), CultureInfo.InvariantCulture);
            }

            private bool Peek(char c) => i < s.Length && s[i] == c;

            private void Skip()
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            }

            private string ParseString()
            {
                var sb = new StringBuilder();
                i++;
                while (s[i] != '"')
                {
                    char c = s[i++];
                    if (c != '\\') { sb.Append(c); continue; }
                    c = s[i++];
                    switch (c)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                        default: sb.Append(c); break;
                    }
                }
                i++;
                return sb.ToString();
            }
        }
    }
}

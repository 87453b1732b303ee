// Stands in for the engine's prefab asset: a prefab is a plain text file ("<name>.prefab.txt"), one
// statement a line ('#' starts a comment):
//   object <path>            a GameObject; the first one is the root, later paths name their parent
//                            ("Root/Panel/Label" is child Label of Root/Panel); it becomes the current object
//   active false | tag T | layer N | position x y z | rotation x y z (Euler degrees) | scale x y z
//   component <Type>         adds a component (type by full or short name, from any loaded assembly)
//   enabled false            on the current component
//   <member> = <value>       sets a field or property of the current component: numbers, true/false,
//                            enum names, "quoted text" or bare text, vectors/colours as "x y z [w]", null,
//                            @<path> for an object of the prefab (its GameObject, or the component of the
//                            member's type on it; @<path>:<Type> names the component), &<asset path> for
//                            another asset of the Resources folder (a prefab's GameObject, or the component
//                            of the member's type on its root; null when there is none), [a, b, ...] for
//                            arrays and lists, { field = value; field = value } for a [Serializable] class
//                            or struct, [time value inTangent outTangent, ...] for an AnimationCurve and
//                            "<name> <length in seconds>" for an AnimationClip.
// Prefab objects are assets: never active in the scene, they wake only in their Instantiate copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PrefabText
    {
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        sealed class Assignment
        {
            public Component target;
            public string member;
            public string value;
            public int line;
        }

        internal static GameObject Build(string[] lines, string source)
        {
            Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
            List<Assignment> assignments = new List<Assignment>();
            GameObject root = null, current = null;
            Component component = null;
            Engine.buildingAsset++;
            try
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    int eq = line.IndexOf('=');
                    int sp = line.IndexOf(' ');
                    string word = sp < 0 ? line : line.Substring(0, sp);
                    string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                    if (eq > 0 && (sp < 0 || eq <= sp + 1 || line.Substring(0, eq).Trim().IndexOf(' ') < 0))
                    {
                        if (component == null) throw new FormatException("a value before any component");
                        assignments.Add(new Assignment { target = component, member = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim(), line = i + 1 });
                        continue;
                    }
                    switch (word)
                    {
                        case "object":
                            int slash = rest.LastIndexOf('/');
                            GameObject parent = null;
                            if (root != null)
                            {
                                if (slash < 0 || !byPath.TryGetValue(rest.Substring(0, slash), out parent)) throw new FormatException("no parent object for " + rest);
                            }
                            current = new GameObject(slash < 0 ? rest : rest.Substring(slash + 1));
                            if (parent != null) current.transform.SetParent(parent.transform, false);
                            else root = current;
                            byPath[rest] = current;
                            component = null;
                            break;
                        case "active": current.activeSelfValue = bool.Parse(rest); break;
                        case "tag": current.tag = rest; break;
                        case "layer": current.layer = int.Parse(rest, CultureInfo.InvariantCulture); break;
                        case "position": current.transform.localPosition = (Vector3)ParseVector(rest); break;
                        case "rotation": current.transform.localRotation = Quaternion.Euler((Vector3)ParseVector(rest)); break;
                        case "scale": current.transform.localScale = (Vector3)ParseVector(rest); break;
                        case "component":
                            Type t = FindType(rest);
                            if (t == null) throw new FormatException("unknown component type " + rest);
                            // A second "component" line for a type the object already has returns
                            // the existing component rather than adding another. Unity lets a
                            // GameObject hold several components of one type.
                            component = t == typeof(Transform) ? current.transform : current.GetComponent(t) is Component existing && existing.GetType() == t ? existing : Engine.AddComponent(current, t);
                            break;
                        case "enabled": ((Behaviour)component).enabledValue = bool.Parse(rest); break;
                        default: throw new FormatException("unknown statement " + word);
                    }
                }
                foreach (Assignment a in assignments)
                {
                    try
                    {
                        Assign(a, byPath);
                    }
                    catch (Exception e)
                    {
                        throw new FormatException("line " + a.line + ": " + e.Message, e);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Prefab " + source + " could not be read: " + e.Message);
                return null;
            }
            finally
            {
                Engine.buildingAsset--;
            }
            return root;
        }

        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type found)) return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(name, false);
                if (t != null && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
            }
            if (found == null)
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                        if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
                    if (found != null) break;
                }
            }
            typeCache[name] = found;
            return found;
        }

        /// <summary>
        /// Any field, public or private, and any writable property can be set here, including
        /// members declared on base types. Unity's serializer only stores public fields or those
        /// marked [SerializeField], and never properties.
        /// </summary>
        static void Assign(Assignment a, Dictionary<string, GameObject> byPath)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = a.target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(a.member, all | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(a.target, Parse(a.value, f.FieldType, byPath));
                    return;
                }
                PropertyInfo p = t.GetProperty(a.member, all | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(a.target, Parse(a.value, p.PropertyType, byPath));
                    return;
                }
            }
            throw new FormatException(a.target.GetType().Name + " has no member " + a.member);
        }

        static object Parse(string text, Type type, Dictionary<string, GameObject> byPath)
        {
            if (text == "null") return null;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<string> items = Split(text, ',');
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object v = Parse(items[i], element, byPath);
                    if (type.IsArray) list[i] = v;
                    else list.Add(v);
                }
                return list;
            }
            if (text.StartsWith("@")) return Reference(text.Substring(1), type, byPath);
            if (text.StartsWith("&")) return Resources.Load(text.Substring(1).Trim(), type);
            if (type == typeof(string))
            {
                if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
                    return text.Substring(1, text.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"");
                return text;
            }
            if (type.IsEnum) return Enum.Parse(type, text.Replace('|', ','), true);
            if (type == typeof(Vector2)) return (Vector2)ParseVector(text);
            if (type == typeof(Vector3)) return (Vector3)ParseVector(text);
            if (type == typeof(Vector4)) return ParseVector(text);
            if (type == typeof(Color)) return (Color)ParseVector(text);
            if (type == typeof(Quaternion)) return Quaternion.Euler((Vector3)ParseVector(text));
            if (type == typeof(Keyframe))
            {
                Vector4 k = ParseVector(text);
                return new Keyframe(k.x, k.y, k.z, k.w);
            }
            if (type == typeof(AnimationClip))
            {
                int cut = text.LastIndexOf(' ');
                return new AnimationClip { name = text.Substring(0, cut).Trim(), length = float.Parse(text.Substring(cut + 1), CultureInfo.InvariantCulture) };
            }
            if (type == typeof(AnimationCurve)) return new AnimationCurve((Keyframe[])Parse(text, typeof(Keyframe[]), byPath));
            // The type is not checked for [Serializable] here, and any of its fields, public or
            // not, may be set. Unity only serializes nested classes marked [Serializable], and
            // only their serialized fields.
            if (text.StartsWith("{"))
            {
                // a serializable class or struct: { member = value; member = value }
                object value = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
                foreach (string item in Split(text, ';'))
                {
                    int eq = item.IndexOf('=');
                    if (eq < 0) continue;
                    FieldInfo f = type.GetField(item.Substring(0, eq).Trim(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f == null) throw new FormatException(type.Name + " has no field " + item.Substring(0, eq).Trim());
                    f.SetValue(value, Parse(item.Substring(eq + 1).Trim(), f.FieldType, byPath));
                }
                return value;
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static Object Reference(string text, Type type, Dictionary<string, GameObject> byPath)
        {
            int colon = text.IndexOf(':');
            string path = colon < 0 ? text : text.Substring(0, colon);
            if (!byPath.TryGetValue(path, out GameObject go)) throw new FormatException("no object " + path);
            Type wanted = colon < 0 ? type : FindType(text.Substring(colon + 1));
            if (wanted == typeof(GameObject) || wanted == typeof(Object)) return go;
            if (wanted == null) throw new FormatException("unknown type in " + text);
            Component c = go.GetComponent(wanted);
            if (c == null) throw new FormatException(path + " has no " + wanted.Name);
            return c;
        }

        static Vector4 ParseVector(string text)
        {
            string[] parts = text.Replace(",", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float[] v = new float[4];
            v[3] = parts.Length == 3 ? 1f : 0f;
            for (int i = 0; i < parts.Length && i < 4; i++) v[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            return new Vector4(v[0], v[1], v[2], v[3]);
        }

        // the items of "[a, b]" (or of "{a; b}" with ';'), split where no quote, bracket or brace is open
        static List<string> Split(string text, char separator)
        {
            List<string> items = new List<string>();
            text = text.Trim();
            if (text.Length >= 2 && (text[0] == '[' || text[0] == '{')) text = text.Substring(1, text.Length - 2);
            if (text.Trim().Length == 0) return items;
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            int depth = 0;
            foreach (char ch in text)
            {
                if (ch == '"') quoted = !quoted;
                else if (!quoted && (ch == '[' || ch == '{')) depth++;
                else if (!quoted && (ch == ']' || ch == '}')) depth--;
                if (ch == separator && !quoted && depth == 0)
                {
                    items.Add(sb.ToString().Trim());
                    sb.Clear();
                }
                else sb.Append(ch);
            }
            items.Add(sb.ToString().Trim());
            return items;
        }
    }
}

// Stand-in for FairyGUI's UIPackage: reads Resources/FairyGui/<Package>.json and builds component trees from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace FairyGUI
{
    public class UIPackage
    {
        private static readonly Dictionary<string, UIPackage> _packages = new Dictionary<string, UIPackage>();
        private readonly Dictionary<string, JsonElement> _components = new Dictionary<string, JsonElement>();

        // path is "FairyGui/<Package>" under the program's Resources folder; adding a package again is harmless.
        public static UIPackage AddPackage(string assetPath)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", assetPath + ".json");
            string key = Path.GetFileName(assetPath);
            if (_packages.TryGetValue(key, out UIPackage known))
            {
                return known;
            }
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("FairyGUI: package not found: " + file);
            }
            JsonElement root = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            UIPackage pkg = new UIPackage();
            foreach (JsonProperty comp in root.GetProperty("components").EnumerateObject())
            {
                pkg._components[comp.Name] = comp.Value;
            }
            _packages[key] = pkg;
            _packages[root.TryGetProperty("name", out JsonElement n) ? n.GetString() : key] = pkg;
            return pkg;
        }

        /// <summary>
        /// Builds the url from the package and component names as given, with no lookup; FairyGUI's
        /// GetItemURL builds it from the package and item ids and gives null when either name is
        /// unknown.
        /// </summary>
        public static string GetItemURL(string pkgName, string resName)
        {
            return "ui://" + pkgName + "/" + resName;
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            // An unknown package or component throws here, unlike FairyGUI, where CreateObject
            // gives null (logging an error for a missing component).
            if (!_packages.TryGetValue(pkgName, out UIPackage pkg))
            {
                throw new InvalidOperationException("FairyGUI: package not added: " + pkgName);
            }
            if (!pkg._components.TryGetValue(resName, out JsonElement def))
            {
                throw new InvalidOperationException("FairyGUI: no component " + resName + " in package " + pkgName);
            }
            GObject obj = NewObject(Str(def, "type") ?? "component", def);
            obj.resourceURL = GetItemURL(pkgName, resName);
            Apply(obj, def);
            return obj;
        }

        internal static GObject CreateObjectFromURL(string url)
        {
            SplitURL(url, out string pkgName, out string resName);
            return CreateObject(pkgName, resName);
        }

        // True when the url names a component of an added package (not an icon).
        internal static bool HasComponent(string url)
        {
            return url != null && url.StartsWith("ui://")
                && SplitURL(url, out string pkgName, out string resName)
                && _packages.TryGetValue(pkgName, out UIPackage pkg)
                && pkg._components.ContainsKey(resName);
        }

        private static bool SplitURL(string url, out string pkgName, out string resName)
        {
            string rest = url.StartsWith("ui://") ? url.Substring(5) : url;
            int slash = rest.IndexOf('/');
            pkgName = slash < 0 ? rest : rest.Substring(0, slash);
            resName = slash < 0 ? "" : rest.Substring(slash + 1);
            return slash >= 0;
        }

        private static GObject BuildChild(JsonElement def)
        {
            string src = Str(def, "src");
            GObject obj = src != null ? CreateObjectFromURL(src) : NewObject(Str(def, "type") ?? "component", def);
            Apply(obj, def);
            return obj;
        }

        // The object of that type with its children, controllers, transitions and scroll pane.
        private static GObject NewObject(string type, JsonElement def)
        {
            GObject obj;
            switch (type)
            {
                case "button": obj = new GButton(); break;
                case "list": obj = new GList(); break;
                case "progress": obj = new GProgressBar(); break;
                case "text": obj = new GTextField(); break;
                case "loader": obj = new GLoader(); break;
                case "graph": obj = new GGraph(); break;
                case "image": obj = new GImage(); break;
                case "group": obj = new GGroup(); break;
                case "component": obj = new GComponent(); break;
                default: throw new InvalidOperationException("FairyGUI: unknown object type " + type);
            }
            if (!(obj is GComponent com))
            {
                return obj;
            }
            if (def.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement childDef in children.EnumerateArray())
                {
                    com.AddChild(BuildChild(childDef));
                }
                foreach (JsonElement childDef in children.EnumerateArray())
                {
                    string groupName = Str(childDef, "group");
                    GObject member = groupName != null ? com.GetChild(Str(childDef, "name") ?? "") : null;
                    if (member != null)
                    {
                        member.group = com.GetChild(groupName) as GGroup;
                    }
                }
            }
            // Missing title and icon children and a missing "button" controller are created here;
            // FairyGUI's GButton just leaves a missing title or icon as null.
            if (com is GButton)
            {
                AddMissing(com, "title", new GTextField());
                AddMissing(com, "icon", new GLoader());
                if (com.GetController("button") == null)
                {
                    com._controllers.Add(new Controller { name = "button" });
                }
            }
            // A missing title or bar is likewise created here, while FairyGUI's GProgressBar
            // leaves it null.
            if (com is GProgressBar)
            {
                AddMissing(com, "title", new GTextField());
                AddMissing(com, "bar", new GImage());
            }
            if (def.TryGetProperty("controllers", out JsonElement controllers))
            {
                foreach (JsonElement c in controllers.EnumerateArray())
                {
                    com._controllers.Add(new Controller { name = Str(c, "name") });
                }
            }
            if (def.TryGetProperty("transitions", out JsonElement transitions))
            {
                foreach (JsonElement t in transitions.EnumerateArray())
                {
                    float duration = t.TryGetProperty("duration", out JsonElement d) ? d.GetSingle() : 0;
                    Transition transition = new Transition(Str(t, "name"), duration);
                    if (t.TryGetProperty("keys", out JsonElement keys))
                    {
                        // {"time":0,"target":"HelpTip","visible":true}: the child's visibility at that time.
                        foreach (JsonElement k in keys.EnumerateArray())
                        {
                            transition.AddKey(k.GetProperty("time").GetSingle(), com.GetChild(Str(k, "target")), k.GetProperty("visible").GetBoolean());
                        }
                    }
                    com._transitions.Add(transition);
                }
            }
            if (com is GList || (def.TryGetProperty("scroll", out JsonElement scroll) && scroll.GetBoolean()))
            {
                com.scrollPane = new ScrollPane(com);
            }
            return obj;
        }

        private static void AddMissing(GComponent com, string childName, GObject part)
        {
            if (com.GetChild(childName) == null)
            {
                part.name = childName;
                part.SetSize(com.width, com.height);
                com.AddChild(part);
            }
        }

        // The plain values a package gives an object; a child's values override its source's.
        private static void Apply(GObject obj, JsonElement def)
        {
            foreach (JsonProperty p in def.EnumerateObject())
            {
                JsonElement v = p.Value;
                switch (p.Name)
                {
                    case "name": obj.name = v.GetString(); break;
                    case "x": obj.x = v.GetSingle(); break;
                    case "y": obj.y = v.GetSingle(); break;
                    case "width": obj.width = v.GetSingle(); break;
                    case "height": obj.height = v.GetSingle(); break;
                    case "visible": obj.visible = v.GetBoolean(); break;
                    case "touchable": obj.touchable = v.GetBoolean(); break;
                    case "data": obj.data = v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString(); break;
                    case "text": obj.text = v.GetString(); break;
                    case "title": if (obj is GButton b) b.title = v.GetString(); break;
                    case "selected": if (obj is GButton s) s.selected = v.GetBoolean(); break;
                    case "mode": if (obj is GButton m) m.checkMode = v.GetString() == "check"; break;
                    case "url": if (obj is GLoader l) l.url = v.GetString(); break;
                    case "defaultItem": if (obj is GList d) d.defaultItem = v.GetString(); break;
                    case "layout": if (obj is GList r) r.horizontal = v.GetString() == "row"; break;
                }
            }
            // max before value, whatever the key order.
            if (obj is GProgressBar bar)
            {
                if (def.TryGetProperty("max", out JsonElement max))
                {
                    bar.max = max.GetDouble();
                }
                if (def.TryGetProperty("value", out JsonElement value))
                {
                    bar.value = value.GetDouble();
                }
            }
        }

        private static string Str(JsonElement def, string key)
        {
            return def.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }
    }
}

// Stand-in for FairyGUI.UIPackage, UIObjectFactory, ObjectType and DestroyMethod (FairyGUI): a package is built from
// its description file <pkg>_fui.bytes, a JSON text of this form:
//   { "name": "Common",
//     "components": { "<Name>": { "kind": "component" | "button" | "progress" (default "component"), "size": [w, h],
//         "opaque": true (empty parts catch touches), "userData": "...", "text": "...",
//         "controllers": [ { "name": "status", "pages": ["up", "down"], "selected": 0,
//                            "actions": [ { "page": "down", "play": "t0" } ] } ],
//         "transitions": [ { "name": "t0", "length": 0.5, "labels": { "finish": 0.4 } } ],
//         "children": [ <child>, ... ] } } }
//   <child>: { "name": "n1", "kind": "component" | "button" | "text" | "label" | "richtext" | "loader" | "list" |
//     "progress" | "graph" | "group" | "image", "component": "<Name>" or "ui://<Pkg>/<Name>" (built from that
//     description, whose kind it takes unless "kind" is given), optional "text", "icon", "url", "visible", "touchable",
//     "grayed", "alpha", "draggable", "xy": [x, y], "size": [w, h], "pivot": [x, y], "scale": [x, y], "sortingOrder",
//     "group": "<name of a group sibling>", "data", "userData"; button: "mode" ("common" | "check" | "radio"),
//     "selected", "controller" + "page" (a click selects that page of the parent's controller); progress: "value",
//     "min", "max"; list: "defaultItem" ("<Name>" or "ui://<Pkg>/<Name>"), "layout" ("column" | "row"), "columns",
//     "lineGap", "columnGap", "selectionMode": "none", "children" (its items) }.
//   A child without "component" is built from its own entry, so it may hold "children", "controllers", "transitions".
// There is no art, so the resource loader given to AddPackage is never asked for anything.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FairyGUI
{
    public enum DestroyMethod
    {
        None
    }

    public enum ObjectType
    {
        Image,
        Graph,
        Loader,
        Group,
        Text,
        Component,
        List,
        Button,
        ProgressBar
    }

    public static class UIObjectFactory
    {
        public static GObject NewObject(ObjectType type)
        {
            switch (type)
            {
                case ObjectType.Image: return new GImage();
                case ObjectType.Graph: return new GGraph();
                case ObjectType.Loader: return new GLoader();
                case ObjectType.Group: return new GGroup();
                case ObjectType.Text: return new GTextField();
                case ObjectType.List: return new GList();
                case ObjectType.Button: return new GButton();
                case ObjectType.ProgressBar: return new GProgressBar();
                default: return new GComponent();
            }
        }
    }

    public class UIPackage
    {
        public delegate object LoadResource(string name, string extension, Type type, out DestroyMethod destroyMethod);

        static readonly Dictionary<string, UIPackage> s_Packages = new Dictionary<string, UIPackage>();
        static readonly Dictionary<string, ObjectType> s_Kinds = new Dictionary<string, ObjectType>
        {
            { "component", ObjectType.Component }, { "button", ObjectType.Button }, { "text", ObjectType.Text },
            { "label", ObjectType.Text }, { "richtext", ObjectType.Text }, { "loader", ObjectType.Loader },
            { "list", ObjectType.List }, { "progress", ObjectType.ProgressBar }, { "graph", ObjectType.Graph },
            { "group", ObjectType.Group }, { "image", ObjectType.Image }
        };

        readonly Dictionary<string, JObject> m_Components = new Dictionary<string, JObject>();

        public string name { get; private set; }

        public static UIPackage AddPackage(byte[] descData, string assetNamePrefix, LoadResource loadFunc)
        {
            JObject root;
            try
            {
                root = JObject.Parse(Encoding.UTF8.GetString(descData));
            }
            catch (Exception e)
            {
                Debug.LogError("[FairyGUI] package description is not valid JSON: " + e.Message);
                return null;
            }
            string pkgName = (string)root["name"];
            if (s_Packages.TryGetValue(pkgName, out UIPackage existing))
                return existing;
            var pkg = new UIPackage { name = pkgName };
            if (root["components"] is JObject comps)
            {
                foreach (var pair in comps)
                    pkg.m_Components[pair.Key] = (JObject)pair.Value;
            }
            s_Packages[pkgName] = pkg;
            return pkg;
        }

        public static UIPackage GetByName(string pkgName)
        {
            s_Packages.TryGetValue(pkgName, out UIPackage pkg);
            return pkg;
        }

        public static void RemovePackage(string packageIdOrName)
        {
            s_Packages.Remove(packageIdOrName);
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg = GetByName(pkgName);
            if (pkg == null)
            {
                Debug.LogError("[FairyGUI] package \"" + pkgName + "\" is not loaded");
                return null;
            }
            return pkg.CreateObject(resName);
        }

        GObject CreateObject(string resName)
        {
            if (!m_Components.TryGetValue(resName, out JObject def))
            {
                Debug.LogError("[FairyGUI] package \"" + name + "\" has no component \"" + resName + "\"");
                return null;
            }
            GObject obj = Build(def, (string)def["kind"] ?? "component");
            obj.name = resName;
            return obj;
        }

        // "ui://<Pkg>/<Name>" or a component name of this package.
        internal GObject CreateObjectFromUrl(string url)
        {
            if (!url.StartsWith("ui://"))
                return CreateObject(url);
            string[] parts = url.Substring(5).Split('/');
            return parts.Length == 2 ? CreateObject(parts[0], parts[1]) : null;
        }

        GObject Build(JObject def, string kind)
        {
            if (!s_Kinds.TryGetValue(kind, out ObjectType type))
            {
                Debug.LogError("[FairyGUI] package \"" + name + "\": unknown kind \"" + kind + "\"");
                return null;
            }
            GObject obj = UIObjectFactory.NewObject(type);
            if (obj is GList list)
                list.m_Package = this;
            if (obj is GComponent com)
                com.Construct(this, def);
            obj.Setup(def);
            return obj;
        }

        internal GObject BuildChild(JObject j)
        {
            string comp = (string)j["component"];
            if (comp == null)
                return Build(j, (string)j["kind"] ?? "component");
            UIPackage pkg = this;
            string resName = comp;
            if (comp.StartsWith("ui://"))
            {
                string[] parts = comp.Substring(5).Split('/');
                pkg = parts.Length == 2 ? GetByName(parts[0]) : null;
                resName = parts.Length == 2 ? parts[1] : comp;
            }
            if (pkg == null || !pkg.m_Components.TryGetValue(resName, out JObject def))
            {
                Debug.LogError("[FairyGUI] package \"" + name + "\": child \"" + (string)j["name"] + "\" names unknown component \"" + comp + "\"");
                return null;
            }
            GObject obj = pkg.Build(def, (string)j["kind"] ?? (string)def["kind"] ?? "component");
            obj?.Setup(j);
            return obj;
        }
    }
}

// Stand-in for FairyGUI's simple objects (FairyGUI): GButton, GTextField, GLoader, GProgressBar, GGraph, GGroup,
// GImage, and AlignType/VertAlignType. Art is missing: loaders keep their url, graphs and images draw nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FairyGUI
{
    public enum AlignType
    {
        Left,
        Center
    }

    public enum VertAlignType
    {
        Top,
        Middle
    }

    // A component with a title and an icon (its children "title" and "icon" show them) and a selected state;
    // package "mode" check toggles and radio selects on click; "controller"/"page" name a controller of the parent
    // whose page a click selects.
    public class GButton : GComponent
    {
        string m_Title, m_Icon, m_Mode = "common";
        bool m_Selected;
        internal string m_RelatedController, m_RelatedPage;

        public GButton()
        {
            m_Opaque = true;
        }

        public override string text
        {
            get { return m_Title; }
            set
            {
                m_Title = value;
                GObject t = GetChild("title");
                if (t != null)
                    t.text = value;
            }
        }

        public override string icon
        {
            get { return m_Icon; }
            set
            {
                m_Icon = value;
                if (GetChild("icon") is GLoader l)
                    l.url = value;
            }
        }

        public bool selected
        {
            get { return m_Selected; }
            set
            {
                if (m_Selected == value)
                    return;
                m_Selected = value;
                GetController("button")?.SetSelectedPage(value ? "down" : "up");
            }
        }

        // downEffect only changes the look in FairyGUI; clickCall runs the click (state change and onClick listeners).
        public void FireClick(bool downEffect, bool clickCall)
        {
            if (!clickCall)
                return;
            OnClickPassing(null);
            if (parent is GList)
                parent.OnClickPassing(this);
            DispatchEvent("onClick", null, Stage.inst.CurrentInput());
        }

        internal override void OnClickPassing(GObject fromChild)
        {
            if (!(parent is GList list && list.m_Selectable))
            {
                if (m_Mode == "check")
                    selected = !selected;
                else if (m_Mode == "radio")
                    selected = true;
            }
            if (m_RelatedController != null)
                parent?.GetController(m_RelatedController)?.SetSelectedPage(m_RelatedPage);
        }

        internal override void Setup(JObject j)
        {
            base.Setup(j);
            m_Mode = (string)j["mode"] ?? m_Mode;
            m_RelatedController = (string)j["controller"] ?? m_RelatedController;
            m_RelatedPage = (string)j["page"] ?? m_RelatedPage;
            if (j["selected"] != null)
                selected = (bool)j["selected"];
        }
    }

    // Text with FairyGUI's template variables: "{name=default}" shows the value given by SetVar once FlushVars runs.
    public class GTextField : GObject
    {
        string m_Text = "";
        string m_Shown = "";
        readonly Dictionary<string, string> m_Vars = new Dictionary<string, string>();

        public override string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                FlushVars();
            }
        }

        public GTextField SetVar(string varName, string value)
        {
            m_Vars[varName] = value;
            return this;
        }

        public void FlushVars()
        {
            m_Shown = Regex.Replace(m_Text, @"\{(\w+)=([^}]*)\}", m => m_Vars.TryGetValue(m.Groups[1].Value, out string v) ? v : m.Groups[2].Value);
        }

        // Stand-in only, for the host's screen dump: the text as shown, template variables applied.
        public string shownText
        {
            get { return m_Shown; }
        }
    }

    public class GLoader : GObject
    {
        public string url { get; set; }
        public AlignType align { get; set; }
        public VertAlignType verticalAlign { get; set; }

        public override string icon
        {
            get { return url; }
            set { url = value; }
        }

        internal override void Setup(JObject j)
        {
            base.Setup(j);
            if (j["url"] != null)
                url = (string)j["url"];
        }
    }

    public class GProgressBar : GComponent
    {
        public double min { get; set; }
        public double max { get; set; } = 100;
        public double value { get; set; }

        internal override void Setup(JObject j)
        {
            base.Setup(j);
            min = (double?)j["min"] ?? min;
            max = (double?)j["max"] ?? max;
            value = (double?)j["value"] ?? value;
        }
    }

    public class GGraph : GObject
    {
        DisplayObject m_Native;

        public void DrawRect(float aWidth, float aHeight, int lineSize, Color lineColor, Color fillColor)
        {
            SetSize(aWidth, aHeight);
        }

        // Shows a GoWrapper (or nothing for null) inside the graph; the previous one is taken out, not disposed.
        public void SetNativeObject(DisplayObject obj)
        {
            if (m_Native != null && m_Native.created && m_Native.cachedTransform.parent == displayObject.cachedTransform)
                m_Native.cachedTransform.SetParent(null, false);
            m_Native = obj;
            if (obj != null)
                obj.cachedTransform.SetParent(displayObject.cachedTransform, false);
        }
    }

    public class GGroup : GObject
    {
    }

    public class GImage : GObject
    {
        // The shown part of the image, 0..1.
        public float fillAmount { get; set; } = 1f;
    }
}

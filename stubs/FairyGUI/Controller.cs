// Stand-in for FairyGUI.Controller (FairyGUI): a named set of pages of a component that keeps its selected page;
// buttons tied to it (their "controller"/"page" in the package) follow the selection, and a page's action (its
// "actions" in the package: { "page": "challenge", "play": "<transition>" }) plays the owner's transition when the page
// is selected.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FairyGUI
{
    public class Controller
    {
        readonly GComponent m_Owner;
        readonly List<string> m_Pages = new List<string>();
        readonly Dictionary<string, string> m_PlayOnPage = new Dictionary<string, string>();
        int m_SelectedIndex;

        internal Controller(GComponent owner, JObject j)
        {
            m_Owner = owner;
            name = (string)j["name"];
            if (j["pages"] is JArray pages)
            {
                foreach (JToken p in pages)
                    m_Pages.Add((string)p);
            }
            if (j["actions"] is JArray actions)
            {
                foreach (JToken a in actions)
                    m_PlayOnPage[(string)a["page"]] = (string)a["play"];
            }
            m_SelectedIndex = m_Pages.Count > 0 ? (int?)j["selected"] ?? 0 : -1;
        }

        public string name { get; private set; }

        public int selectedIndex
        {
            get { return m_SelectedIndex; }
            set { SetSelectedIndex(value); }
        }

        public string selectedPage
        {
            get { return m_SelectedIndex >= 0 && m_SelectedIndex < m_Pages.Count ? m_Pages[m_SelectedIndex] : null; }
        }

        public void SetSelectedIndex(int value)
        {
            if (value < -1 || value >= m_Pages.Count)
            {
                UnityEngine.Debug.LogError("[FairyGUI] controller \"" + name + "\" has no page " + value);
                return;
            }
            if (m_SelectedIndex == value)
                return;
            m_SelectedIndex = value;
            foreach (GObject c in m_Owner._children)
            {
                if (c is GButton b && b.m_RelatedController == name)
                    b.selected = b.m_RelatedPage == selectedPage;
            }
            if (selectedPage != null && m_PlayOnPage.TryGetValue(selectedPage, out string transition))
                m_Owner.GetTransition(transition).Play();
        }

        internal void SetSelectedPage(string page)
        {
            int index = m_Pages.IndexOf(page);
            if (index >= 0)
                SetSelectedIndex(index);
        }
    }
}

// Stand-in for FairyGUI.GList, ScrollPane, Margin and ListItemRenderer (FairyGUI): a list whose items are created
// from its default item (reused through a pool) and filled by itemRenderer when numItems is set; a virtual list
// only holds the items that fit in its size, from the index scrolled to. Clicking an item selects it alone.
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);

    public struct Margin
    {
        public float left;
        public float top;
    }

    // Scrolling by dragging the list is not simulated, so the list is never being dragged.
    public class ScrollPane
    {
        public bool isDragged
        {
            get { return false; }
        }

        public void CancelDragging()
        {
        }
    }

    public class GList : GComponent
    {
        public ListItemRenderer itemRenderer;
        internal string defaultItem;
        public Margin margin;
        public Vector2 _alignOffset;
        internal UIPackage m_Package;
        internal bool m_Selectable = true;
        readonly List<GObject> m_Pool = new List<GObject>();
        readonly ScrollPane m_ScrollPane = new ScrollPane();
        bool m_Virtual, m_Horizontal;
        int m_NumItems, m_First, m_Columns = 1;
        float m_LineGap, m_ColumnGap;

        public ScrollPane scrollPane
        {
            get { return m_ScrollPane; }
        }

        public void SetVirtual()
        {
            m_Virtual = true;
        }

        public int numItems
        {
            get { return m_Virtual ? m_NumItems : _children.Count; }
            set
            {
                m_NumItems = Mathf.Max(0, value);
                if (m_Virtual)
                    m_First = Mathf.Clamp(m_First, 0, Mathf.Max(0, m_NumItems - 1));
                Refresh();
            }
        }

        /// <summary>
        /// A list that is not virtual ignores this call here, unlike FairyGUI, which scrolls its
        /// pane to bring the item into view.
        /// </summary>
        public void ScrollToView(int index)
        {
            if (!m_Virtual)
                return;
            m_First = Mathf.Clamp(index, 0, Mathf.Max(0, m_NumItems - VisibleCount()));
            Refresh();
        }

        void Refresh()
        {
            int count = m_Virtual ? Mathf.Min(VisibleCount(), m_NumItems - m_First) : m_NumItems;
            while (_children.Count > count)
            {
                GObject item = RemoveChildAt(_children.Count - 1, false);
                m_Pool.Add(item);
            }
            while (_children.Count < count)
            {
                GObject item = GetFromPool();
                if (item == null)
                    break;
                AddChild(item);
            }
            Layout();
            for (int i = 0; i < _children.Count; i++)
            {
                itemRenderer?.Invoke(ChildIndexToItemIndex(i), _children[i]);
            }
        }

        public int ChildIndexToItemIndex(int index)
        {
            return m_Virtual ? m_First + index : index;
        }

        GObject GetFromPool()
        {
            if (m_Pool.Count > 0)
            {
                GObject item = m_Pool[m_Pool.Count - 1];
                m_Pool.RemoveAt(m_Pool.Count - 1);
                return item;
            }
            GObject created = defaultItem != null && m_Package != null ? m_Package.CreateObjectFromUrl(defaultItem) : null;
            if (created == null)
                Debug.LogError("[FairyGUI] list \"" + name + "\" cannot create its default item \"" + defaultItem + "\"");
            return created;
        }

        // How many items fit in the list's size (one line more, as a list scrolls between lines); all of them when
        // the sizes are unknown.
        int VisibleCount()
        {
            if (_children.Count == 0 && m_NumItems > 0)
            {
                GObject first = GetFromPool();
                if (first != null)
                    m_Pool.Add(first);
            }
            GObject sample = _children.Count > 0 ? _children[0] : m_Pool.Count > 0 ? m_Pool[m_Pool.Count - 1] : null;
            float item = sample == null ? 0f : m_Horizontal ? sample.width + m_ColumnGap : sample.height + m_LineGap;
            float span = m_Horizontal ? width : height;
            if (item <= 0f || span <= 0f)
                return m_NumItems;
            return (Mathf.CeilToInt(span / item) + 1) * (m_Horizontal ? 1 : m_Columns);
        }

        /// <summary>
        /// Only a single row or lines of m_Columns items are laid out here, each spaced by its own
        /// size and gap. Unlike FairyGUI, margin, _alignOffset and FairyGUI's other list layouts
        /// are not applied.
        /// </summary>
        void Layout()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                GObject c = _children[i];
                if (m_Horizontal)
                    c.SetPosition(i * (c.width + m_ColumnGap), 0f, 0f);
                else
                    c.SetPosition(i % m_Columns * (c.width + m_ColumnGap), i / m_Columns * (c.height + m_LineGap), 0f);
            }
        }

        internal override void OnClickPassing(GObject fromChild)
        {
            if (!m_Selectable || fromChild == null || fromChild.parent != this)
                return;
            foreach (GObject c in _children)
            {
                if (c is GButton b)
                    b.selected = c == fromChild;
            }
        }

        internal override void Setup(JObject j)
        {
            base.Setup(j);
            defaultItem = (string)j["defaultItem"] ?? defaultItem;
            m_Horizontal = (string)j["layout"] == "row" || m_Horizontal;
            m_Columns = Mathf.Max(1, (int?)j["columns"] ?? m_Columns);
            m_LineGap = (float?)j["lineGap"] ?? m_LineGap;
            m_ColumnGap = (float?)j["columnGap"] ?? m_ColumnGap;
            if ((string)j["selectionMode"] == "none")
                m_Selectable = false;
            Layout();
        }
    }
}

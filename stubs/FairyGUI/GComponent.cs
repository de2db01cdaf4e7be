// Stand-in for FairyGUI.GComponent (FairyGUI): a container of child objects (kept in sortingOrder order) with its
// controllers and transitions, built from a package description.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// The component's children are not drawn here; fairyBatching is a plain field that changes
    /// nothing, unlike FairyGUI, where setting it turns on draw-call batching for the component's
    /// container.
    /// </summary>
    public class GComponent : GObject
    {
        public List<GObject> _children = new List<GObject>();
        // Fork: the children that carry guide parameters, filled by the game's GuideManager.
        public List<GObject> _guideChildren;
        public bool fairyBatching;
        internal readonly List<Controller> m_Controllers = new List<Controller>();
        internal readonly List<Transition> m_Transitions = new List<Transition>();
        // Whether touches on empty parts of the component hit it (buttons always).
        internal bool m_Opaque;

        // Stand-in only, for the host's screen dump: the controllers of this component.
        public IList<Controller> Controllers
        {
            get { return m_Controllers; }
        }

        public int numChildren
        {
            get { return _children.Count; }
        }

        public GObject AddChild(GObject child)
        {
            return AddChildAt(child, _children.Count);
        }

        /// <summary>
        /// An index outside the child list is clamped into the run of children with the same
        /// sortingOrder, unlike FairyGUI, which throws on an index past the child count.
        /// </summary>
        internal GObject AddChildAt(GObject child, int index)
        {
            if (child.parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }
            child.RemoveFromParent();
            _children.Insert(ClampIndex(child, index), child);
            child.parent = this;
            if (child.displayObject.created)
                child.displayObject.AttachTo(this);
            return child;
        }

        // Keeps children sorted by sortingOrder: the index is clamped into the run of equal orders.
        int ClampIndex(GObject child, int index)
        {
            int lo = 0, hi = 0;
            foreach (GObject c in _children)
            {
                if (c == child)
                    continue;
                if (c.sortingOrder < child.sortingOrder)
                    lo++;
                if (c.sortingOrder <= child.sortingOrder)
                    hi++;
            }
            return Mathf.Clamp(index, lo, hi);
        }

        internal void ChildSortingChanged(GObject child)
        {
            _children.Remove(child);
            _children.Insert(ClampIndex(child, _children.Count), child);
        }

        public int GetChildIndex(GObject child)
        {
            return _children.IndexOf(child);
        }

        /// <summary>
        /// An object that is not a child is ignored here, unlike FairyGUI, which throws.
        /// </summary>
        public void SetChildIndex(GObject child, int index)
        {
            if (!_children.Remove(child))
                return;
            _children.Insert(ClampIndex(child, index), child);
        }

        public GObject RemoveChild(GObject child)
        {
            return RemoveChild(child, false);
        }

        public GObject RemoveChild(GObject child, bool dispose)
        {
            int index = _children.IndexOf(child);
            if (index >= 0)
                RemoveChildAt(index, dispose);
            return child;
        }

        internal GObject RemoveChildAt(int index, bool dispose)
        {
            GObject child = _children[index];
            bool wasOnStage = onStage;
            _children.RemoveAt(index);
            child.parent = null;
            if (child.displayObject.created)
                child.displayObject.AttachTo(null);
            if (wasOnStage)
                child.NotifyRemovedFromStage();
            if (dispose)
                child.Dispose();
            return child;
        }

        /// <summary>
        /// An index out of range gives null in this stub, unlike FairyGUI, which throws.
        /// </summary>
        public GObject GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public GObject GetChild(string childName)
        {
            foreach (GObject c in _children)
            {
                if (c.name == childName)
                    return c;
            }
            return null;
        }

        public GObject GetChildInGroup(GGroup grp, string childName)
        {
            foreach (GObject c in _children)
            {
                if (c.group == grp && c.name == childName)
                    return c;
            }
            return null;
        }

        // Path of child names separated by dots, e.g. "team.totalcostnum".
        public GObject GetChildByPath(string path)
        {
            GObject obj = this;
            foreach (string part in path.Split('.'))
            {
                obj = obj.asCom?.GetChild(part);
                if (obj == null)
                    return null;
            }
            return obj;
        }

        public Controller GetController(string controllerName)
        {
            return m_Controllers.Find(c => c.name == controllerName);
        }

        public Transition GetTransition(string transitionName)
        {
            return m_Transitions.Find(t => t.name == transitionName);
        }

        internal override GObject HitTest(Vector2 globalPt)
        {
            if (!shown || !touchable)
                return null;
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                GObject hit = _children[i].HitTest(globalPt);
                if (hit != null)
                    return hit;
            }
            return m_Opaque && Contains(globalPt) ? this : null;
        }

        internal override void NotifyRemovedFromStage()
        {
            base.NotifyRemovedFromStage();
            foreach (GObject c in _children.ToArray())
                c.NotifyRemovedFromStage();
        }

        internal override void DisposeContent()
        {
            foreach (Transition t in m_Transitions)
                t.Stop(false, false);
            foreach (GObject c in _children.ToArray())
                c.Dispose();
        }

        // Builds the children, controllers and transitions of a component description.
        internal virtual void Construct(UIPackage pkg, JObject def)
        {
            m_Opaque = (bool?)def["opaque"] ?? m_Opaque;
            if (def["controllers"] is JArray ctrls)
            {
                foreach (JObject c in ctrls)
                    m_Controllers.Add(new Controller(this, c));
            }
            if (def["children"] is JArray children)
            {
                var built = new List<KeyValuePair<GObject, string>>();
                foreach (JObject c in children)
                {
                    GObject child = pkg.BuildChild(c);
                    if (child == null)
                        continue;
                    AddChild(child);
                    built.Add(new KeyValuePair<GObject, string>(child, (string)c["group"]));
                }
                foreach (var pair in built)
                {
                    if (pair.Value != null)
                        pair.Key.group = GetChild(pair.Value) as GGroup;
                }
            }
            if (def["transitions"] is JArray trans)
            {
                foreach (JObject t in trans)
                    m_Transitions.Add(new Transition(this, t));
            }
        }
    }
}

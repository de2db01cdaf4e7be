// Stand-in for FairyGUI.DisplayObject and FairyGUI.GoWrapper (FairyGUI): the Unity GameObject behind a UI object
// (created when first asked for, parented like the UI tree, active while visible), and a wrapper that holds a
// GameObject (an effect) inside the UI.
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject
    {
        readonly GObject m_Owner;
        GameObject m_GameObject;
        bool m_Created;

        internal DisplayObject(GObject owner)
        {
            m_Owner = owner;
        }

        internal bool created
        {
            get { return m_Created; }
        }

        public GameObject gameObject
        {
            get
            {
                if (!m_Created)
                    Create(m_Owner.gameObjectName);
                return m_GameObject;
            }
        }

        public Transform cachedTransform
        {
            get { return gameObject.transform; }
        }

        internal void Create(string goName)
        {
            m_Created = true;
            m_GameObject = new GameObject(goName);
            Object.DontDestroyOnLoad(m_GameObject);
            if (m_Owner == null)
                return;
            if (m_Owner.parent != null)
                AttachTo(m_Owner.parent);
            else if (m_Owner is GRoot)
                m_GameObject.transform.SetParent(Stage.inst.gameObject.transform, false);
            m_GameObject.SetActive(m_Owner.visible);
            SyncPosition();
        }

        internal void AttachTo(GObject newParent)
        {
            if (m_Created)
                m_GameObject.transform.SetParent(newParent != null ? newParent.displayObject.cachedTransform : null, false);
        }

        internal void SyncPosition()
        {
            m_GameObject.transform.localPosition = new Vector3(m_Owner.m_X, -m_Owner.m_Y, m_Owner.m_Z);
        }

        internal void Destroy()
        {
            if (m_GameObject != null)
                Object.Destroy(m_GameObject);
        }

        public virtual void Dispose()
        {
            Destroy();
        }
    }

    public class GoWrapper : DisplayObject
    {
        GameObject m_Target;

        public GoWrapper() : base(null)
        {
            Create("GoWrapper");
        }

        public GoWrapper(GameObject go) : this()
        {
            SetWrapTarget(go, false);
        }

        /// <summary>
        /// This stub ignores cloneMaterial; in FairyGUI a true value makes the wrapper use copies
        /// of the target's renderer materials.
        /// </summary>
        public void SetWrapTarget(GameObject target, bool cloneMaterial)
        {
            if (m_Target != null && m_Target.transform.parent == cachedTransform)
                m_Target.transform.SetParent(null, false);
            m_Target = target;
            if (target != null)
                target.transform.SetParent(cachedTransform, false);
        }

        // Destroys the wrapped GameObject too, as FairyGUI does.
        public override void Dispose()
        {
            if (m_Target != null)
                Object.Destroy(m_Target);
            m_Target = null;
            base.Dispose();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;

namespace BT2
{
    public abstract class Node
    {
        public List<Node> children = new List<Node>();

        [NonSerialized]
        public Node parent;

        [NonSerialized]
        public Node_Root rootNode;

        public virtual string Name => GetType().Name;

        public virtual string Description => string.Empty;

        public virtual string Tip => string.Empty;

        public virtual string Validate()
        {
            return null;
        }

        public EResult Exec(float deltaTime)
        {
            return OnExec(deltaTime);
        }

        protected abstract EResult OnExec(float deltaTime);

        public virtual void ResetState()
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].ResetState();
            }
        }

        /// <summary>
        /// Nearest ancestor of type T that passes match (any T when match is null); only the direct
        /// parent is looked at unless recursive.
        /// </summary>
        public T GetPreNode<T>(bool recursive, Predicate<T> match) where T : Node
        {
            for (Node node = parent; node != null; node = node.parent)
            {
                if (node is T found && (match == null || match(found)))
                {
                    return found;
                }
                if (!recursive)
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// A fresh instance of every node with the serialized (public, not [NonSerialized]) fields
        /// copied, so runtime state is not shared between clones. parent and rootNode point into the
        /// copy; rootNode is the copied root when this node is a Node_Root.
        /// </summary>
        public Node DeepClone()
        {
            return CloneTree(null, this is Node_Root ? null : rootNode);
        }

        Node CloneTree(Node newParent, Node_Root root)
        {
            Node node = (Node)Activator.CreateInstance(GetType());
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.IsInitOnly || field.IsNotSerialized || field.Name == nameof(children))
                {
                    continue;
                }
                field.SetValue(node, field.GetValue(this));
            }
            node.parent = newParent;
            node.rootNode = root ?? node as Node_Root;
            for (int i = 0; i < children.Count; i++)
            {
                node.children.Add(children[i].CloneTree(node, node.rootNode));
            }
            return node;
        }
    }
}

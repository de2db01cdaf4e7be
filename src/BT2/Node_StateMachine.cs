/*
 * A root that holds Node_State children and executes only the current one on each call. It always
 * returns Running, so it never finishes by itself. ResetState enters start_state_index.
 * ChangeState calls on_leave on the old state, stores the new index and calls on_enter on the new
 * state, logging both names when debug_state is set.
 */
using UnityEngine;

namespace BT2
{
    public class Node_StateMachine : Node_Root
    {
        public bool debug_state = false;

        [EditorName("初始状态")]
        public int start_state_index = 0;

        public override string Description => "依据状态来执行子节点";

        public override string Validate()
        {
            // Any child that is not a Node_State yields the message; otherwise an empty string is
            // returned.
            foreach (var node in children)
            {
                if (!(node is Node_State))
                {
                    return "子节点必须是状态节点";
                }
            }
            return "";
        }

        /// <summary>
        /// -1 means no state. current_state is null for any index outside children or for a child
        /// that is not a Node_State.
        /// </summary>
        int current_state_index = -1;
        public Node_State current_state
        {
            get
            {
                if (current_state_index >= 0 && children.Count > current_state_index)
                {
                    return children[current_state_index] as Node_State;
                }
                return null;
            }
        }
        public override void ResetState()
        {
            base.ResetState();

            ChangeState(start_state_index);
        }

        public void ChangeState(int new_state)
        {
            if (current_state != null)
            {
                if (debug_state && current_state != null)
                {
                    Debug.Log("离开状态：" + current_state.Name);
                }
                current_state.on_leave();
            }
            // An out-of-range index is stored as is. current_state then reads null, and OnExec
            // runs nothing until a valid index is set.
            current_state_index = new_state;
            if (current_state != null)
            {
                if (debug_state && current_state != null)
                {
                    Debug.Log("进入状态：" + current_state.Name);
                }
                current_state.on_enter();
            }
        }

        protected override EResult OnExec(float deltaTime)
        {
            if (current_state != null)
            {
                // The state's result is ignored; states change only through ChangeState.
                current_state.Exec(deltaTime);
            }
            return EResult.Running;
        }
    }
}

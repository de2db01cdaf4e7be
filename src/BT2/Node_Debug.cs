/*
 * Leaf node that writes msg to the Unity console each time it runs and always returns Success,
 * optionally capping how many times it prints through output_count.
 */
using UnityEngine;

namespace BT2
{
    /// <summary>
    /// 返回Success
    /// </summary>
    public class Node_Debug : Node
    {
        [MenuOrder(3.1f)]
        public const string editor_name = "通用/调试";

        [EditorName("打印消息")]
        public string msg;

        [EditorName("日志等级")]
        public EDebugLevel level;

        [EditorName("节点名称")]
        public string nodeName;

        /// <summary>
        /// Zero or negative means no cap, because the limit check only applies above zero; with 3,
        /// the fourth and later runs return Success without printing.
        /// </summary>
        [EditorName("输出次数")]
        [EditorDescription("0无限次")]
        public int output_count;

        /// <summary>
        /// Number of messages printed so far by this node instance, incremented only when a message
        /// is actually written.
        /// </summary>
        private int count;

        public override string Tip
        {
            get
            {
                return string.Format("{0}\n{1}", level, msg);
            }
        }

        public override string Name
        {
            get
            {
                // A null or empty nodeName falls back to the base name.
                if (!string.IsNullOrEmpty(nodeName))
                {
                    return nodeName;
                }
                return base.Name;
            }
        }

        public override void ResetState()
        {
            base.ResetState();
        }

        protected override EResult OnExec(float deltaTime)
        {
            // Once the cap is reached the node still succeeds, so parents see no difference except
            // the missing log line.
            if (output_count > 0 && count >= output_count)
            {
                return EResult.Success;
            }

            count++;
            
            switch (level)
            {
                case EDebugLevel.Log:
                    Debug.Log(msg);
                    break;
                case EDebugLevel.Warning:
                    Debug.Log(msg);
                    break;
                case EDebugLevel.Error:
                    Debug.Log(msg);
                    break;
            }
            
            return EResult.Success;
        }

        public enum EDebugLevel
        {
            Log,
            Warning,
            Error,
        }

        public override string Validate()
        {
            // Any child is reported as invalid because OnExec never runs children.
            if (children.Count > 0)
            {
                return "子节点无效";
            }
            
            return null;
        }
    }
}

// Stand-in for UnityEngine.ResourceManagement.AsyncOperations (Addressables): a handle on a load that completes on a
// later frame (its work runs from the player loop, then Completed and Task).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        internal readonly PendingOperation<TObject> m_Op;

        internal AsyncOperationHandle(PendingOperation<TObject> op)
        {
            m_Op = op;
        }

        /// <summary>
        /// This stub has no Status or OperationException, unlike Addressables; a failed load only
        /// logs and leaves Result at its default.
        /// </summary>
        public TObject Result { get { return m_Op.m_Result; } }
        public bool IsDone { get { return m_Op.m_Done; } }
        public Task<TObject> Task { get { return m_Op.m_Task.Task; } }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (m_Op.m_Done)
                    value(this);
                else
                    m_Op.m_Completed.Add(value);
            }
            remove { m_Op.m_Completed.Remove(value); }
        }

        public bool IsValid()
        {
            return m_Op != null && !m_Op.m_Released;
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle.m_Op);
        }
    }

    /// <summary>
    /// In this stub the untyped handle only carries the operation for Addressables.Release, unlike
    /// Addressables, where it also has IsDone, Result, Status and Completed.
    /// </summary>
    public struct AsyncOperationHandle
    {
        internal readonly PendingOperation m_Op;

        internal AsyncOperationHandle(PendingOperation op)
        {
            m_Op = op;
        }
    }

    internal abstract class PendingOperation
    {
        static readonly List<PendingOperation> s_Pending = new List<PendingOperation>();
        readonly int m_Frame = Time.frameCount;
        internal bool m_Done, m_Released, m_AutoRelease;

        static PendingOperation()
        {
            EngineLoop.Updated += RunPending;
        }

        protected PendingOperation()
        {
            s_Pending.Add(this);
        }

        internal abstract void Complete();

        // Completes what was started on an earlier frame (a scene load has been built by then).
        static void RunPending()
        {
            foreach (PendingOperation op in s_Pending.ToArray())
            {
                if (op.m_Frame >= Time.frameCount)
                    continue;
                s_Pending.Remove(op);
                op.Complete();
            }
        }
    }

    internal sealed class PendingOperation<TObject> : PendingOperation
    {
        readonly Func<TObject> m_Work;
        internal readonly List<Action<AsyncOperationHandle<TObject>>> m_Completed = new List<Action<AsyncOperationHandle<TObject>>>();
        internal readonly TaskCompletionSource<TObject> m_Task = new TaskCompletionSource<TObject>();
        internal TObject m_Result;

        internal PendingOperation(Func<TObject> work)
        {
            m_Work = work;
        }

        internal override void Complete()
        {
            try
            {
                m_Result = m_Work();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            m_Done = true;
            var handle = new AsyncOperationHandle<TObject>(this);
            foreach (var callback in m_Completed.ToArray())
            {
                try
                {
                    callback(handle);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            m_Completed.Clear();
            m_Task.SetResult(m_Result);
            if (m_AutoRelease)
                m_Released = true;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A state machine ticked by its owner through Update. ChangeState leaves the current state, then
/// enters the new one, even when it is the same state; a state entered from another state's
/// OnEnter becomes the current one.
/// </summary>
public class Fsm<T> : IFsm<T> where T : class
{
    private string _name;
    private T _owner;
    private Dictionary<string, FsmState<T>> _states = new Dictionary<string, FsmState<T>>();
    private FsmState<T> _currentState;
    private bool _isDestroyed;

    public Fsm(string name, T owner, FsmState<T>[] states)
    {
        _name = name;
        _owner = owner;
        foreach (FsmState<T> state in states)
        {
            _states[state.name] = state;
        }
        foreach (FsmState<T> state in states)
        {
            state.OnInit(this);
        }
    }

    public T Owner
    {
        get { return _owner; }
    }

    public FsmState<T> CurrentState
    {
        get { return _currentState; }
    }

    public bool IsRunning
    {
        get { return _currentState != null; }
    }

    public bool IsDestroyed
    {
        get { return _isDestroyed; }
    }

    public void Start(string stateName)
    {
        ChangeState(stateName);
    }

    /// <summary>
    /// Does nothing once the machine is destroyed, or when it has no state of that name.
    /// </summary>
    public void ChangeState(string stateName)
    {
        if (_isDestroyed)
        {
            return;
        }
        FsmState<T> state;
        if (!_states.TryGetValue(stateName, out state))
        {
            Debug.LogWarning(string.Format("Fsm {0} has no state {1}", _name, stateName));
            return;
        }
        if (_currentState != null)
        {
            _currentState.OnLeave(this, false);
        }
        _currentState = state;
        state.OnEnter(this);
    }

    public void Update(float elapseSeconds)
    {
        if (_isDestroyed || _currentState == null)
        {
            return;
        }
        _currentState.OnUpdate(this, elapseSeconds);
    }

    internal void Shutdown()
    {
        if (_isDestroyed)
        {
            return;
        }
        if (_currentState != null)
        {
            _currentState.OnLeave(this, true);
            _currentState = null;
        }
        _isDestroyed = true;
    }
}

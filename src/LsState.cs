using UnityEngine;

/// <summary>
/// State machine base of the scripts. Each state value T has a coroutine named "<T>_STATE" on the
/// script; NextState starts the one of the current state.
/// </summary>
public class LsState<T> : MonoBehaviour where T : System.Enum
{
    protected T m_State;

    public T GetState()
    {
        return m_State;
    }

    /// <summary>
    /// Only sets the state, so a running "while (m_State == X)" loop ends on its next check.
    /// </summary>
    public void SetNextState(T inState)
    {
        m_State = inState;
    }

    public void NextState()
    {
        StartCoroutine(m_State.ToString() + "_STATE");
    }

    public void Goto(T inState)
    {
        SetNextState(inState);
        NextState();
    }
}

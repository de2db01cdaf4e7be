using System.Collections.Generic;

/// <summary>
/// Pauses and resumes every registered object at once; one ResumeGame undoes any number of
/// PauseGame calls.
/// </summary>
public class PauseManager : Singleton<PauseManager>
{
    private List<IPauseObj> _objs = new List<IPauseObj>();

    public void AddObj(IPauseObj obj)
    {
        if (!_objs.Contains(obj))
        {
            _objs.Add(obj);
        }
    }

    public void RemoveObj(IPauseObj obj)
    {
        _objs.Remove(obj);
    }

    public void PauseGame()
    {
        for (int i = 0; i < _objs.Count; i++)
        {
            _objs[i].Pause();
        }
    }

    public void ResumeGame()
    {
        for (int i = 0; i < _objs.Count; i++)
        {
            _objs[i].Resume();
        }
    }
}

/*
 * Destroys or deactivates its GameObject on Disable, or once _time seconds of real time have
 * passed since the last enable; _autoDestroy chooses Destroy over SetActive(false).
 */
using UnityEngine;

public class AutoDisable : MonoBehaviour
{
    public bool _autoDestroy = true;
    public float _time = -1;

    private float start;

    private void Start()
    {
    }

    private void OnEnable()
    {
        start = Time.realtimeSinceStartup;
    }


    public void Disable()
    {
        if (_autoDestroy)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }

    private void Update()
    {
        // A _time of zero or below turns the timer off.
        if (_time > 0 && Time.realtimeSinceStartup - start > _time)
        {
            if (_autoDestroy)
                Destroy(gameObject);
            else
                gameObject.SetActive(false);
        }
    }
}

using UnityEngine;
using DarabonbaTest.Cruo;
using UnityEngine.SceneManagement;
using Global;
using UserBehaviourLogs;
using UnityEngine.UI;

public class Entry : MonoBehaviour
{
    void Start()
    {
        // Single-mode load; this scene is unloaded.
        SceneManager.LoadScene("Login");
    }

    // Update is called once per frame
    void Update()
    {
       
    }
}

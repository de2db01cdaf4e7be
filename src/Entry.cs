using UnityEngine;
using UnityEngine.SceneManagement;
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

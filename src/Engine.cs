/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class Engine : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}

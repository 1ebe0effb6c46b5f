/*
 * An empty Unity component: its constructor, Awake, Update and OnTest do nothing.
 */
using UnityEngine;

public class SocketEntityScript : MonoBehaviour
{
    public SocketEntityScript()
    {
    }

    void Awake()
    {
    }


    void Update()
    {
    }

    void OnTest() { }
}

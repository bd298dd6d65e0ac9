/*
 * Fires pressEvent on every frame in which the linked ButtonPress reports pressed.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayButton : MonoBehaviour
{
    public ButtonPress playButton;

    public UnityEvent pressEvent;

    void Update()
    {
        if (playButton.GetPressed())
        {
            pressEvent.Invoke();
        }
    }
}

/*
 * Exposes the Button's protected pressed state so other scripts can poll it every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonPress : Button
{
    public bool GetPressed() { return base.IsPressed(); }
}

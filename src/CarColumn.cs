/*
 * Holds a single Transform reference, content, set in the inspector.
 */
using UnityEngine;

public class CarColumn : MonoBehaviour
{
    public Transform content;
}

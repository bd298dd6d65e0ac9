using UnityEngine;

/// <summary>
/// A pickup worth fuelAmount fuel. A crate is stored by the player manager and opened in the recap;
/// a plain can adds its fuel at once.
/// </summary>
public class FuelCrate : MonoBehaviour
{
    public int fuelAmount;
    public bool isCrate;
}

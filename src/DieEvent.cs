/*
 * Unity event type carrying the Collider involved in a vehicle's death.
 */
using UnityEngine;
using UnityEngine.Events;

public class DieEvent : UnityEvent<Collider> {

}

/*
 * Callback signature taking one GameObject and returning nothing.
 */
using UnityEngine;

public delegate void DelegateGameObject(GameObject go);

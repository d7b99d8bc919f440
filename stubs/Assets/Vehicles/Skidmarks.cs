// Small working stand-in for the (modified) vehicle-physics asset class Skidmarks, written for this
// project from its callers: only the type of CarMain.m_skidmarks is used.
using UnityEngine;

public class Skidmarks : MonoBehaviour {
}

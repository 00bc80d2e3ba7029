/*
 * Declares a MonoBehaviour with no members.
 */
using UnityEngine;

public class ViewControl : MonoBehaviour {
	
}

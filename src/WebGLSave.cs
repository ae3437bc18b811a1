/*
 * Declares WebGLSave as a component with no members.
 */
using UnityEngine;

public class WebGLSave : MonoBehaviour
{

}

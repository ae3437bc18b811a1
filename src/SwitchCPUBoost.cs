/*
 * Declares an empty class; it has no members and does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
 
public class SwitchCPUBoost
{

}

/*
 * Declares a behaviour that adds nothing to its SingletonInitializationBehaviour base.
 */
using UnityEngine;
using TordeRel;

public class XBoxLiveUserUWP : SingletonInitializationBehaviour<XBoxLiveUserUWP>
{
}

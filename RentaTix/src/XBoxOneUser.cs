using UnityEngine;
using TordeRel;

/// <summary>
/// Xbox one user manager.
/// </summary>
public class XBoxOneUser : SingletonInitializationBehaviour<XBoxOneUser>
{
}

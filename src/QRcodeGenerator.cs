using UnityEngine;

/// <summary>
/// Only held by APImanager; nothing of it is called.
/// </summary>
public class QRcodeGenerator : MonoBehaviour
{
}

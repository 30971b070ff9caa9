// Stand-in for the Unity ARKit plug-in's camera clip-plane component; AR is never available here, so it does nothing.
using UnityEngine;

public class UnityARCameraNearFar : MonoBehaviour
{
}

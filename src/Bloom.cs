/*
 * An empty MonoBehaviour marked to run in edit mode, with no fields or behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Bloom : MonoBehaviour
{

}

/*
 * Empty component marked to run in edit mode as well as play mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class Demo_AimingBlur : MonoBehaviour
{
}

// Stand-in for the Chromatica Studio colour-grading camera effect; there is no renderer here, so it grades nothing.
using UnityEngine;

public class ChromaticaStudio : MonoBehaviour
{
}

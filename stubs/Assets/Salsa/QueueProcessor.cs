// Stand-in for CrazyMinnow.SALSA.QueueProcessor (SALSA LipSync): the expression queue component.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public class QueueProcessor : MonoBehaviour
    {
    }
}

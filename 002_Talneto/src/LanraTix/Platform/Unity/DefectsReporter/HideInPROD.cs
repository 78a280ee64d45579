/*
 * Destroys its own GameObject, with all children, as soon as it awakes.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.DefectsReporter
{
    public class HideInPROD : MonoBehaviour
    {
        public void Awake()
        {
            Destroy(gameObject);
        }
    }
}

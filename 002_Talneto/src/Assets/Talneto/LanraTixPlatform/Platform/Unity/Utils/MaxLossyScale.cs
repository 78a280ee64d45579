/*
 * Each frame caps an object's world scale at m_maxTargetScale by rewriting its local scale. It
 * also recomputes whenever the local x scale falls below the value recorded in Awake.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Utils
{
    public class MaxLossyScale: MonoBehaviour
    {
        public Vector3 InitialLocalScale { get; set; }
        [SerializeField]
        private Vector3 m_maxTargetScale = Vector3.one;
        
        void Awake()
        {
            InitialLocalScale = transform.localScale;
        }

        void Update()
        {
            UpdateTransform();
        }

        private void UpdateTransform()
        {
            if (transform.lossyScale.x > m_maxTargetScale.x || transform.localScale.x < InitialLocalScale.x)
            {
                // Each axis gets max * local / lossy, e.g. max 1, local 2 and lossy 4 give local
                // 0.5 and so lossy 1.
                var targetScale = new Vector3(m_maxTargetScale.x * transform.localScale.x / transform.lossyScale.x,
                    m_maxTargetScale.y * transform.localScale.y / transform.lossyScale.y,
                    m_maxTargetScale.z * transform.localScale.z / transform.lossyScale.z);

                transform.localScale = targetScale;
            }
        }
    }
}

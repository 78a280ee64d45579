/*
 * Asks the manipulation service to prepare this GameObject and keeps the IObjectManipulator array
 * it returns. It fans each setting out to every manipulator: allowed manipulations, transformers,
 * colliders and the interaction toggle. It re-raises their manipulation and hover events as its
 * own. Initialize runs from Awake and does nothing until Construct has supplied the service.
 * Values set before that are stored in this component's fields and applied once the manipulators
 * exist. An early request to disable interaction is remembered in m_initializeWithLock and applied
 * at the end of Initialize.
 */
using System;
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    public class ManipulationMediator : MonoBehaviour, IObjectManipulator, IInitializable
    {
        public TransformFlags AllowedManipulations
        {
            // The setter only stores the value; SetManipulationTypes also pushes it to existing
            // manipulators.
            get => m_allowedManipulations;
            set => m_allowedManipulations = value;
        }

        public List<CustomTransformer> Transformers
        {
            // The setter only stores the list; AddTransformers also pushes it to existing
            // manipulators.
            get => m_transformers;
            set => m_transformers = value;
        }
        
        /// <summary>
        /// Returns the field's list itself, so edits made through it skip the manipulator sync done
        /// in AddCollider and RemoveCollider.
        /// </summary>
        public List<Collider> Colliders => m_colliders;
        
        public event Action ObjectManipulationStarted;
        public event Action ObjectManipulationEnded;
        
        public event Action ObjectHoverStarted;
        public event Action ObjectHoverEnded;

        /// <summary>
        /// When non-empty, Initialize hands this list to every manipulator's OverrideColliders.
        /// When empty, the manipulators keep the colliders they were prepared with.
        /// </summary>
        [SerializeField] private List<Collider> m_colliders = new List<Collider>();
        
        [SerializeField] private TransformFlags m_allowedManipulations = TransformFlags.Move | TransformFlags.Rotate | TransformFlags.Scale;
        [SerializeField] private List<CustomTransformer> m_transformers;

        private IManipulationService m_manipulationService;
        /// <summary>
        /// Starts empty, so OnDestroy and the fan-out methods do nothing before Initialize.
        /// ToggleInteraction treats length zero as not yet initialized.
        /// </summary>
        private IObjectManipulator[] m_objectManipulators = Array.Empty<IObjectManipulator>();

        private bool m_isInjected;
        private bool m_initializeWithLock;
        
        [Inject]
        private void Construct(IManipulationService manipulationService)
        {
            m_manipulationService = manipulationService;
            // Initialize checks this flag, so it never calls into a missing service.
            m_isInjected = true;
        }

        private void Awake()
        {
            Initialize();
        }

        private void OnDestroy()
        {
            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                objectManipulator.ObjectManipulationStarted -= OnObjectManipulationStarted;
                objectManipulator.ObjectManipulationEnded -= OnObjectManipulationEnded;
                objectManipulator.ObjectHoverStarted -= OnObjectHoverStarted;
                objectManipulator.ObjectHoverEnded -= OnObjectHoverEnded;
            }
        }

        public void Initialize()
        {
            if (!m_isInjected) return;
            
            // Every later fan-out loop iterates over the array returned here.
            m_objectManipulators = m_manipulationService.PrepareInteractable(gameObject);
            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                objectManipulator.AllowedManipulations = AllowedManipulations;
                objectManipulator.Transformers = m_transformers;
                if (m_colliders.Count > 0)
                {
                    objectManipulator.OverrideColliders(m_colliders);
                }

                objectManipulator.ObjectManipulationStarted += OnObjectManipulationStarted;
                objectManipulator.ObjectManipulationEnded += OnObjectManipulationEnded;
                
                objectManipulator.ObjectHoverStarted += OnObjectHoverStarted;
                objectManipulator.ObjectHoverEnded += OnObjectHoverEnded;
            }

            // Applies a disable request that arrived before any manipulator existed.
            if (m_initializeWithLock)
            {
                ToggleInteraction(false);
            }
        }

        public void SetManipulationTypes(TransformFlags allowedManipulations)
        {
            AllowedManipulations = allowedManipulations;
            
            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                objectManipulator.AllowedManipulations = allowedManipulations;
            }
        }

        public void AddTransformers(List<CustomTransformer> transformers)
        {
            // Replaces the stored list rather than merging into it, and hands the same list
            // instance to each manipulator.
            m_transformers = transformers;
            
            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                objectManipulator.Transformers = transformers;
            }
        }

        public void AddColliders(IEnumerable<Collider> colliders)
        {
            // Colliders are added one at a time, then UpdateColliders runs once after the batch.
            foreach (Collider collider in colliders)
            {
                AddCollider(collider);
            }
            UpdateColliders();
        }

        public void RemoveColliders(IEnumerable<Collider> colliders)
        {
            foreach (Collider collider in colliders)
            {
                RemoveCollider(collider);
            }
            UpdateColliders();   
        }

        void AddCollider(Collider collider)
        {
            if (!m_colliders.Contains(collider))
            {
                m_colliders.Add(collider);
            }

            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                // The collider is added to a manipulator's list only when that list exists and
                // does not already contain it.
                if (objectManipulator.Colliders != null && !objectManipulator.Colliders.Contains(collider) &&
                    objectManipulator != null)
                {
                    objectManipulator.Colliders.Add(collider);
                }
            }
        }
        
        void RemoveCollider(Collider collider)
        {
            // Removal is done per manipulator as well, so each list drops the collider
            // independently.
            if (m_colliders.Contains(collider))
            {
                m_colliders.Remove(collider);
            }

            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                if (objectManipulator.Colliders != null && objectManipulator.Colliders.Contains(collider))
                {
                    objectManipulator.Colliders.Remove(collider);
                }
            }
        }


        public void ToggleInteraction(bool doEnable)
        {
            // Case for when called before initialization
            if (m_objectManipulators.Length == 0)
            {
                // Only a disable request is remembered here; an enable request before
                // initialization is dropped. If PrepareInteractable returned an empty array, every
                // call ends in this branch.
                if (!doEnable)
                {
                    m_initializeWithLock = true;
                }

                return;
            }
            
            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                objectManipulator.ToggleInteraction(doEnable);
            }
        }

        /// <summary>
        /// Asks each manipulator to refresh after its collider list changed; AddColliders and
        /// RemoveColliders call this once per batch.
        /// </summary>
        public void UpdateColliders()
        {
            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                objectManipulator.UpdateColliders();
            }
        }

        /// <summary>
        /// Unlike Initialize, this only forwards the list and leaves m_colliders unchanged.
        /// </summary>
        public void OverrideColliders(List<Collider> colliders)
        {
            foreach (IObjectManipulator objectManipulator in m_objectManipulators)
            {
                objectManipulator.OverrideColliders(colliders);
            }
        }

        /// <summary>
        /// These four handlers relay events from any manipulator, so subscribers see one stream
        /// regardless of which manipulator raised it.
        /// </summary>
        void OnObjectManipulationStarted() => ObjectManipulationStarted?.Invoke();
        void OnObjectManipulationEnded() => ObjectManipulationEnded?.Invoke();
        
        void OnObjectHoverStarted() => ObjectHoverStarted?.Invoke();
        void OnObjectHoverEnded() => ObjectHoverEnded?.Invoke();
    }
}

/*
 * A ScriptableObject asset holding one GameObject reference per cursor kind, covering well
 * drawing, target editing, interpretation and delete modes, to be assigned in the inspector.
 */
using UnityEngine;

namespace Talneto.LanraTix.HEAD.Systems.Pointers
{
    public class CursorCollection : ScriptableObject
    {
        [Header("Cursor References")]
        public GameObject Default;
        public GameObject VerticalWell;
        public GameObject DeviatedWell;
        public GameObject SideTrackWell;
        public GameObject AntiCollisionPlane;
        public GameObject DLS;
        public GameObject InterpretFault;
        public GameObject InterpretHorizon;
        public GameObject AddTarget;
        public GameObject DeleteTarget;
        public GameObject MoveTarget;
        public GameObject DeleteMode;
    }
}

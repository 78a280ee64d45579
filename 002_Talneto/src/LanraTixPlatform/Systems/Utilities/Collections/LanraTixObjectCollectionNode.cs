/*
 * Serializable data for one collection entry: name, 2D offset, radius, transform and colliders.
 */
using System;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.Utilities.Collections {
	[Serializable]
	public class LanraTixObjectCollectionNode {
		public string Name;
		public Vector2 Offset;
		public float Radius;
		public Transform Transform;
		public Collider[] Colliders;
	}
}

/*
 * Collects well core labels: each one is reparented under m_parent and hidden when added, and a
 * counter text shows how many were added. When the linked square button toggles, each label is
 * animated in or out in turn, 50 ms apart. ReturnLabels sends every label back to its own parent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Geology.Unity.Viewer.Label
{
	public class WellCoreLabelCollectionHelper : MonoBehaviour
	{
		[SerializeField] private Transform m_parent;
		public SquareButtonARHololensHelper SquareButtonARHololensHelper;

		public TMP_Text CounterText;
		private int m_count;

		private List<GameObject> m_labelCollection = new();
		public List<GameObject> LabelCollection
		{
			get => m_labelCollection;
		}

		public void Awake()
		{
			SquareButtonARHololensHelper.ButtonToggled += OnButtonClick;
		}

		/// <summary>
		/// The await between labels staggers their tweens, so each label starts 50 ms after the
		/// previous one.
		/// </summary>
		private async void OnButtonClick(bool buttonState)
		{
			foreach (var label in LabelCollection)
			{
				label.GetComponent<WellCoreLabelInfoHelper>().ToggleLabel(buttonState);
				await Task.Delay(50);
			}
		}

		public void AddLabelToCollection(GameObject label)
		{
			label.transform.SetParent(m_parent, false);
			LabelCollection.Add(label);
			label.SetActive(false);
			// The count only grows here, because adding is the only place that changes it.
			m_count++;
			CounterText.text = m_count.ToString();
		}

		public void ReturnLabels()
		{
			foreach (var label in LabelCollection)
			{
				label.GetComponent<WellCoreLabelInfoHelper>().ReturnLabel();
			}
		}

		#region Nested Types
		public class Factory : PlaceholderFactory<WellCoreLabelCollectionHelper>
		{
		} 
		#endregion
	}
}

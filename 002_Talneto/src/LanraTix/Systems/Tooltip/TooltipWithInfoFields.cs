/*
 * Builds a tooltip's rows of key and value texts from prefabs and keeps them in m_rows by key, so
 * later calls can change values without rebuilding. SetInfoFields destroys and recreates every
 * row, UpdateValues writes only to existing rows, and CheckKeysAndUpdateValues chooses between
 * them. Each value's color comes from ValueColorOverwrites or falls back to the value prefab's
 * color.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Systems.Tooltip
{
    /// <summary>
    /// A tooltip panel with a title, an optional description and a list of key/value rows. Values
    /// found in ValueColorOverwrites are drawn in their color.
    /// </summary>
    public class TooltipWithInfoFields : MonoBehaviour
    {
        [SerializeField] private GameObject m_panel;
        [SerializeField] private CanvasGroup m_canvasGroup;
        [SerializeField] private TMP_Text m_title;
        [SerializeField] private TMP_Text m_description;
        [SerializeField] private Transform m_fieldsParent;
        [SerializeField] private TMP_Text m_keyPrefab;
        [SerializeField] private TMP_Text m_valuePrefab;

        private readonly Dictionary<string, (TMP_Text key, TMP_Text value)> m_rows = new();

        public Dictionary<string, Color> ValueColorOverwrites { get; set; } = new();

        public bool IsShowing => m_panel != null && m_panel.activeSelf;

        public string Text
        {
            get => m_title != null ? m_title.text : null;
            set { if (m_title != null) m_title.text = value; }
        }

        public void ShowTooltip() => m_panel?.SetActive(true);

        public void HideTooltip() => m_panel?.SetActive(false);

        public void SetTooltipInteractivity(bool interactive)
        {
            if (m_canvasGroup == null) return;
            m_canvasGroup.interactable = interactive;
            // Both flags are set, so a non-interactive tooltip neither takes input nor blocks
            // pointer rays to what lies behind it.
            m_canvasGroup.blocksRaycasts = interactive;
        }

        public void SetDescription(string description)
        {
            if (m_description == null) return;
            m_description.text = description;
            // An empty or null description hides its text object.
            m_description.gameObject.SetActive(!string.IsNullOrEmpty(description));
        }

        public void SetInfoFields(Dictionary<string, string> infoFields)
        {
            foreach (var row in m_rows.Values)
            {
                Destroy(row.key.gameObject);
                Destroy(row.value.gameObject);
            }
            m_rows.Clear();
            // Old rows are removed before this check, so null fields or missing prefabs leave the
            // panel with no rows.
            if (infoFields == null || m_keyPrefab == null || m_valuePrefab == null) return;
            foreach (var field in infoFields)
            {
                // Key and then value are added as siblings under m_fieldsParent, so its children
                // alternate key and value in dictionary order.
                var key = Instantiate(m_keyPrefab, m_fieldsParent);
                var value = Instantiate(m_valuePrefab, m_fieldsParent);
                key.text = field.Key;
                // Instances are activated explicitly, so the prefabs can be kept inactive.
                key.gameObject.SetActive(true);
                value.gameObject.SetActive(true);
                m_rows[field.Key] = (key, value);
                SetValue(value, field.Value);
            }
        }

        /// <summary>Updates the values of the rows already shown; unknown keys are skipped.</summary>
        public void UpdateValues(Dictionary<string, string> values)
        {
            foreach (var field in values)
                if (m_rows.TryGetValue(field.Key, out var row)) SetValue(row.value, field.Value);
        }

        /// <summary>Updates the values when the keys are the same, else rebuilds the rows.</summary>
        public void CheckKeysAndUpdateValues(Dictionary<string, string> infoFields)
        {
            // Equal counts plus every incoming key being present means the key sets match. For
            // example, rows Depth and Age update in place for Depth and Age, while Depth and Name
            // trigger a rebuild. infoFields must not be null.
            if (infoFields.Count == m_rows.Count && infoFields.Keys.All(m_rows.ContainsKey)) UpdateValues(infoFields);
            else SetInfoFields(infoFields);
        }

        private void SetValue(TMP_Text text, string value)
        {
            text.text = value;
            // A matching override colors the value; otherwise the prefab's color is restored, so a
            // row that used to match does not keep the old color.
            if (ValueColorOverwrites != null && value != null && ValueColorOverwrites.TryGetValue(value, out var color))
                text.color = color;
            else
                text.color = m_valuePrefab.color;
        }
    }
}

/*
 * Lets a slider choose which slice of a 3D grid view model is shown. SetGridViewModel picks the I,
 * J or K property and its range from the mesh type and loads its current value. Moving the slider
 * writes the value back by property name through ViewModelPropertyController.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Systems.ContextMenus
{
    /// <summary>
    /// Moves the selected slice of a 3D grid (I, J or K) along its axis. Only slices have a
    /// position, so the slider hides for the other parts of the grid.
    /// </summary>
    public class Grid3DSliceSlider : MonoBehaviour
    {
        [SerializeField] private Slider m_slider;

        private Grid3DViewModel m_gridViewModel;
        private string m_propertyName;

        private void Awake() => m_slider.onValueChanged.AddListener(OnSliderChanged);

        public void SetGridViewModel(Grid3DViewModel gridViewModel, GridMeshType meshType)
        {
            m_gridViewModel = gridViewModel;
            // The property is reset first, so a non-slice mesh type leaves nothing from an earlier
            // grid for OnSliderChanged to write.
            m_propertyName = null;
            int count = 0;
            switch (meshType)
            {
                case GridMeshType.ISLICE: m_propertyName = nameof(Grid3DViewModel.I); count = gridViewModel.Item.NI; break;
                case GridMeshType.JSLICE: m_propertyName = nameof(Grid3DViewModel.J); count = gridViewModel.Item.NJ; break;
                case GridMeshType.KSLICE: m_propertyName = nameof(Grid3DViewModel.K); count = gridViewModel.Item.NK; break;
            }

            gameObject.SetActive(m_propertyName != null);
            if (m_propertyName == null) return;

            m_slider.wholeNumbers = true;
            m_slider.minValue = 0;
            // Slices are numbered from 0, so an NI of 50 gives 0..49, and a count of 0 still gives
            // a range of 0..0.
            m_slider.maxValue = Mathf.Max(0, count - 1);
            // Setting the value without raising onValueChanged means loading it does not write
            // back to the view model.
            m_slider.SetValueWithoutNotify(ViewModelPropertyController.GetValue<int>(gridViewModel, m_propertyName));
        }

        private void OnSliderChanged(float value)
        {
            if (m_gridViewModel == null || m_propertyName == null) return;
            ViewModelPropertyController.SetValue(m_gridViewModel, m_propertyName, Mathf.RoundToInt(value));
        }
    }
}

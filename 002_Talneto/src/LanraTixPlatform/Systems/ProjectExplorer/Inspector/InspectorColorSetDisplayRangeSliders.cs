/*
 * Lets the user drag two slider handles over a color set preview to set the lower and upper ends
 * of DisplayRange. Slider positions live in the space returned by CalculateLabda, and moving a
 * handle maps its position back through CalculateValue before writing one component through
 * SetAndSyncValue. Whenever the range, filter range or unit system changes, each slider's bounds
 * and width are recomputed from the other handle's position with a 0.05 gap. SetImage then
 * rescales the texture's uvRect so the color set spans the region between the handles, reversed
 * when InvertRange is set. The unit system subscription is tied to PropertyViewModelAdded and
 * PropertyViewModelRemoved, while the slider listeners live from Awake to OnDestroy.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.CanvasUtils;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    /// <summary>
    /// View that draws a range slider to modifiy the DisplayRange of a PropertyViewModel
    /// - Min Slider Handle sets min range
    /// - Max Slider Handle sets max range
    /// </summary>
    public class InspectorColorSetDisplayRangeSliders : InspectorPropertyUI
    {
        [SerializeField] private CanvasSliderHelper m_minSlider;
        [SerializeField] private CanvasSliderHelper m_maxSlider;
        /// <summary>
        /// This is the preview of the color set texture; its rect width also sets the scale for
        /// both slider widths.
        /// </summary>
        [SerializeField] private RawImage m_colorSetRangeImage;

        private IUnitSystemService m_unitSystemService;
        private IColorSetService m_colorsetService;

        /// <summary>
        /// Method Injection - Called by Zenject
        /// </summary>
        /// <param name="unitSystemService"></param>
        /// <param name="colorsetService"></param>
        [Inject]
        private void Construct(IUnitSystemService unitSystemService, IColorSetService colorsetService)
        {
            m_unitSystemService = unitSystemService;
            m_colorsetService = colorsetService;
        }
        
        protected override void Awake()
        {
            base.Awake();
            
            m_minSlider.Slider.onValueChanged.AddListener(OnMinSliderChanged);
            m_maxSlider.Slider.onValueChanged.AddListener(OnMaxSliderChanged);
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_minSlider.Slider.onValueChanged.RemoveListener(OnMinSliderChanged);
            m_maxSlider.Slider.onValueChanged.RemoveListener(OnMaxSliderChanged);
        }
        
        protected override void PropertyViewModelAdded(IPropertyViewModel propertyViewModel)
        {
            base.PropertyViewModelAdded(propertyViewModel);
            
            // The handler is subscribed once per added view model and removed once per removed
            // one; each add needs a matching remove, or the handler would run more than once per
            // unit change.
            m_unitSystemService.UnitSystemChanged += OnUnitSystemChanged;
        }
        
        protected override void PropertyViewModelRemoved(IPropertyViewModel propertyViewModel)
        {
            base.PropertyViewModelRemoved(propertyViewModel);
            
            m_unitSystemService.UnitSystemChanged -= OnUnitSystemChanged;
        }

        protected override void InitializeUI()
        {
            base.InitializeUI();
            UpdateImage();
            // UpdateImage loads the texture and SetImage positions it, so the texture is in place
            // before the slider updates call SetImage again.
            SetImage();
            UpdateMinValue();
            UpdateMaxValue();
        }

        protected override bool IsConditionFullfilled()
        {
            var baseCondition = base.IsConditionFullfilled();
            var discreatePropertyCondition = CurrentPropertyViewModel != null && CurrentPropertyViewModel.Property != null && CurrentPropertyViewModel.Property.IsDiscrete;
            return baseCondition && !discreatePropertyCondition;
        }

        protected override void OnPropertyViewModelChanged()
        {
            base.OnPropertyViewModelChanged();
            UpdateImage();
            SetImage();
            UpdateMinValue();
            UpdateMaxValue();
        }

        protected override void OnPropertyViewModelPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "ColorSet":
                    UpdateImage();
                    break;
                case "InvertRange":
                    SetImage();
                    break;
                case "DisplayRange":
                // Both DisplayRange and FilterRange changes rebuild the slider bounds and
                // positions.
                case "FilterRange":
                    UpdateMinValue();
                    UpdateMaxValue();
                    break;
            }
        }

        private void UpdateMinValue()
        {
            if (CurrentPropertyViewModel == null)
                return;
            
            // CalculateLabda is used only after IsValidProperty succeeds.
            if (!CurrentPropertyViewModel.IsValidProperty())
                return;

            float displayMin = CurrentPropertyViewModel.CalculateLabda(CurrentPropertyViewModel.DisplayRange.x);
            // The max slider's value is captured before its minValue changes, because changing a
            // Unity slider's bound clamps its value; the value is then put back without
            // notification, still clamped to the new bound.
            float displayMax = m_maxSlider.Slider.value;
            
            // The max handle is kept 0.05 above where the min handle currently sits; for example,
            // a min handle at 0.2 gives the max slider a minValue of 0.25.
            m_maxSlider.Slider.minValue = m_minSlider.Slider.value + 0.05f;
            
            m_minSlider.Slider.SetValueWithoutNotify(displayMin);
            
            // The max slider is resized to cover only its allowed span: with maxValue 1, minValue
            // 0.25 and a 400-unit-wide image, its width becomes 0.75 × 400 = 300.
            m_maxSlider.GetComponent<RectTransform>().SetWidth((m_maxSlider.Slider.maxValue - m_maxSlider.Slider.minValue) * m_colorSetRangeImage.GetComponent<RectTransform>().rect.width);
            
            m_maxSlider.Slider.SetValueWithoutNotify(displayMax);
            
            SetImage();
        }
        
        private void UpdateMaxValue()
        {
            if (CurrentPropertyViewModel == null)
                return;
            
            if (!CurrentPropertyViewModel.IsValidProperty())
                return;

            float displayMax = CurrentPropertyViewModel.CalculateLabda(CurrentPropertyViewModel.DisplayRange.y);
            float displayMin = m_minSlider.Slider.value;
            
            // This mirrors the max case: with the max handle at 0.8, the min slider's maxValue
            // becomes 0.75.
            m_minSlider.Slider.maxValue = m_maxSlider.Slider.value - 0.05f;
            
            m_maxSlider.Slider.SetValueWithoutNotify(displayMax);
            
            // The width uses maxValue alone, so with maxValue 0.75 and a 400-unit-wide image the
            // min slider is 300 wide.
            m_minSlider.GetComponent<RectTransform>().SetWidth(m_minSlider.Slider.maxValue * m_colorSetRangeImage.GetComponent<RectTransform>().rect.width);
            
            m_minSlider.Slider.SetValueWithoutNotify(displayMin);
            
            
            SetImage();
        }

        private void UpdateImage()
        {
            // When there is no color set name, the texture already on the image is kept.
            if (!string.IsNullOrEmpty(CurrentPropertyViewModel?.ColorSet))
            {
                Texture2D fromColorSet = m_colorsetService.GetTextureFromColorSet(CurrentPropertyViewModel.ColorSet);
                m_colorSetRangeImage.texture = fromColorSet;
            }
        }

        private void SetImage()
        {
            float minValue = CurrentPropertyViewModel.CalculateLabda(CurrentPropertyViewModel.DisplayRange.x);
            float maxValue = CurrentPropertyViewModel.CalculateLabda(CurrentPropertyViewModel.DisplayRange.y);

            Rect textureRect = m_colorSetRangeImage.uvRect;

            var invertRange = CurrentPropertyViewModel.InvertRange;
            var invert = invertRange ? -1f : 1f;
            // Maps the span between the handles onto the full texture width: with min 0.2 and max
            // 0.7, the scale is 2 and the offset −0.4, so uv 0 falls at 0.2 and uv 1 at 0.7.
            var invertedScale = invert / (maxValue - minValue);
            // When inverted, the same inputs give a scale of −2 and an offset of 1 + 2 × 0.2 =
            // 1.4, so the texture runs from uv 1 at the min handle to uv 0 at the max handle.
            var invertedOffset = invertRange ? 1 + -invertedScale * minValue : -invertedScale * minValue;


            // Only the x and width of uvRect change; y and height keep their current values.
            m_colorSetRangeImage.uvRect = new Rect(invertedOffset, textureRect.y, invertedScale, textureRect.height);
        }

        private void OnMinSliderChanged(float labda)
        {
            if (CurrentPropertyViewModel == null)
                return;
            
            if (!CurrentPropertyViewModel.IsValidProperty())
                return;

            // The handle position is mapped back to a property value, and y is copied unchanged so
            // only the lower end moves.
            float newValue = CurrentPropertyViewModel.CalculateValue(labda);

            SetAndSyncValue("DisplayRange",  new Vector2(newValue, CurrentPropertyViewModel.DisplayRange.y));
        }

        private void OnMaxSliderChanged(float labda)
        {
            if (CurrentPropertyViewModel == null)
                return;
            
            if (!CurrentPropertyViewModel.IsValidProperty())
                return;

            // The handle position is mapped back the same way, and x is copied unchanged so only
            // the upper end moves.
            float newValue = CurrentPropertyViewModel.CalculateValue(labda);

            SetAndSyncValue("DisplayRange",  new Vector2(CurrentPropertyViewModel.DisplayRange.x, newValue));
        }
        
        private void OnUnitSystemChanged(object sender, UnitSystemEventArgs e)
        {
            UpdateMinValue();
            UpdateMaxValue();
        }        
    }
}

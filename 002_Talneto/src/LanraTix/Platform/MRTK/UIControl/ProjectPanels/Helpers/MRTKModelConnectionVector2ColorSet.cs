/*
 * Binds a min/max range value from a view-model connection to a range UI handler and to a
 * color-set material shown on either a MeshRenderer or a RawImage. Awake resolves services and
 * builds the material. UpdateUI then pulls the range, color set name and inversion flag from the
 * connection and pushes them to the handler, material and texture. The handler calls back through
 * the delegates registered in SetUIHandler. Those callbacks edit m_minMaxValues, write it back
 * through UpdateModel, and on committed edits dispatch a filter-update command. m_isUpdating is
 * shared state: while UpdateUI runs, it suppresses drag callbacks and filter dispatch so
 * programmatic refreshes do not echo back into the model.
 */
namespace Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers
{
    using System;
    using Core.CommandSystem;
    using Core.Objects;
    using Core.Services;
    using Geology.Unity.Services.Interfaces;
    using Talneto.LanraTix.Platform.Unity.Controllers;
    using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
    using Talneto.LanraTix.Platform.Unity.Settings;
    using Talneto.LanraTix.Platform.Unity.UIControl;
    using UnityEngine;
    public class MRTKModelConnectionVector2ColorSet : ModelConnectionBehaviour<Vector2>
    {
        [Header("AR")]
        public UnityEngine.UI.RawImage Image;
        [Header("MRTK")]
        public MeshRenderer ColorRenderer;
        private readonly bool m_clampValues;
        private Material m_colorSetMaterial;
        private IColorSetService m_colorSetService;
        private IUnitSystemService m_unitSystemService;
        private ISettingsService m_settingsService;
        private ICommandBus m_commandBus;
        private Shader m_colorSetShader;
        /// <summary>
        /// True only inside UpdateUI. The drag overloads of OnMinChanging and OnMaxChanging, and
        /// UpdateFilter, return early while it is set.
        /// </summary>
        private bool m_isUpdating = false;
        private bool m_inverted;
        /// <summary>
        /// x is the range minimum and y the maximum. UpdateRangeFromValue stores values after
        /// converting them to SI units, and DenormalizedValues and GetFormattedString convert them
        /// back for display.
        /// </summary>
        private Vector2 m_minMaxValues;
        public IPropertyRangeUIHandler PropertyRangeUIHandler;
        public string ColorSetName { get; private set; }
        /// <summary>
        /// A hard cast, so a connection that does not implement IRangeItemViewModelConnection
        /// throws InvalidCastException at first use.
        /// </summary>
        private IRangeItemViewModelConnection PropertyRangeItemViewModelConnection => (IRangeItemViewModelConnection)UiConnection;
        /// <summary>
        /// SetUIHandler subscribes the handler's OnValueUpdated here, and Cleanup unsubscribes it.
        /// UpdateRange raises it with the current min/max.
        /// </summary>
        public event Action<Vector2> OnRangeUpdate;
        /// <summary>
        /// Any PropertyUpdate from the connection, such as a color set change, triggers a full
        /// UpdateUI. Cleanup removes this subscription.
        /// </summary>
        protected override void SetModelChangedAction()
        {
            base.SetModelChangedAction();
            PropertyRangeItemViewModelConnection.PropertyUpdate += ModelConnectionOnColorSetChanged;
        }
        protected override void Awake()
        {
            base.Awake();
            // The handler must sit on the same GameObject. If it is missing, only an error is
            // logged, and later calls that use PropertyRangeUIHandler dereference it directly.
            PropertyRangeUIHandler = this.GetComponent<IPropertyRangeUIHandler>();
            if (PropertyRangeUIHandler == null)
            {
                Debug.LogError($"InspectorProperty needs a {typeof(IPropertyRangeUIHandler)} interface component!");
            }
            var shaderConfig = ServiceContainer.Instance.GetService<ShaderConfig>();
            m_colorSetShader = shaderConfig.ColorSetRangeShader;
            m_unitSystemService = ServiceContainer.Instance.GetService<IUnitSystemService>();
            m_colorSetService = ServiceContainer.Instance.GetService<IColorSetService>();
            m_settingsService = ServiceContainer.Instance.GetService<ISettingsService>();
            // AR Foundation renders through the RawImage, so the UI variant of the color-set
            // shader replaces the default one picked above.
            if (m_settingsService.GetApplicationType() == ApplicationType.ARFOUNDATION)
            {
                m_colorSetShader = shaderConfig.UIColorSetRangeShader;
            }

            // Resolved as ICommandBusWithSync but only used through ICommandBus.DispatchAsync in
            // UpdateFilter.
            m_commandBus = ServiceContainer.Instance.GetService<ICommandBusWithSync>();
            // One material per component, created once. UpdateMaterial reassigns it to the
            // renderer or image and updates its shader and range vector on every call.
            m_colorSetMaterial = new Material(m_colorSetShader);
        }
        private void SetUIHandler(IPropertyRangeUIHandler propertyRangeUIHandler)
        {
            //Register new handler
            if (PropertyRangeUIHandler != null)
            {
                OnRangeUpdate -= propertyRangeUIHandler.OnValueUpdated;
            }

            PropertyRangeUIHandler = propertyRangeUIHandler;
            // The delegate order must match the UIFunctions constructor parameters: min drag, min
            // commit, max drag, max commit, reset, typed value, denormalized range, formatted
            // text.
            propertyRangeUIHandler.Init(PropertyRangeItemViewModelConnection.ItemViewModel,
                new IPropertyRangeUIHandler.UIFunctions(OnMinChanging,
                    OnMinChanged,
                    OnMaxChanging,
                    OnMaxChanged,
                    ResetRangeValues,
                    UpdateRangeFromValue,
                    DenormalizedValues,
                    GetFormattedString)
            );
            OnRangeUpdate += propertyRangeUIHandler.OnValueUpdated;
        }
        private void ModelConnectionOnColorSetChanged(object sender, ValueChangedEventArgs<string> e)
        {
            UpdateUI();
        }
        /// <summary>
        /// The flag is raised before the early return and is cleared on both ways out, so a skipped
        /// update does not leave slider callbacks suppressed.
        /// </summary>
        protected override void UpdateUI()
        {
            m_isUpdating = true;

            if (!EvaluateConditionActiveSelf())
            {
                m_isUpdating = false;
                return;
            }

            // The GameObject's active state follows the connection, but the refresh below still
            // runs when it becomes inactive.
            gameObject.SetActive(UiConnection.IsActive);
            m_minMaxValues = UiConnection.GetValue();
            PropertyRangeUIHandler.SetLabelText("Range");
            ColorSetName = PropertyRangeItemViewModelConnection.GetColorSet();
            m_inverted = PropertyRangeItemViewModelConnection.GetInverted();
            // UpdateRange runs before OnUpdateTexture so the handler receives the new values
            // first. OnUpdateTexture then calls UpdateMaterial again after assigning the texture.
            UpdateRange();
            OnUpdateTexture();
            m_isUpdating = false;
        }
        protected override void Cleanup()
        {
            if (UiConnection != null)
                PropertyRangeItemViewModelConnection.PropertyUpdate -= ModelConnectionOnColorSetChanged;
            if (PropertyRangeUIHandler != null)
                OnRangeUpdate -= PropertyRangeUIHandler.OnValueUpdated;

            PropertyRangeUIHandler?.RemoveAllListeners();
            PropertyRangeUIHandler = null;
        }
        /// <summary>
        /// Pushes the local min/max back to the view-model connection. Every edit path (drag,
        /// commit, typed value, reset) ends here.
        /// </summary>
        private void UpdateModel()
        {
            if (m_clampValues)
            {
                if (m_minMaxValues.x > m_minMaxValues.y)
                    m_minMaxValues.x = m_minMaxValues.y;
                if (m_minMaxValues.y < m_minMaxValues.x)
                    m_minMaxValues.y = m_minMaxValues.x;
            }
            UiConnection.SetValue(m_minMaxValues);
        }
        protected override void SetUIChangedAction()
        {
            // Listeners are cleared before re-registering so repeated calls do not stack duplicate
            // callbacks on the handler.
            PropertyRangeUIHandler?.RemoveAllListeners();
            SetUIHandler(PropertyRangeUIHandler);
        }
        /// <summary>
        /// Converts the stored range to display values for the active property via
        /// PropertyRangeResolver and the unit system service.
        /// </summary>
        protected Vector2 DenormalizedValues()
        {
            return PropertyRangeResolver.GetRange(m_minMaxValues, GetActiveProperty(), m_unitSystemService);
        }
        /// <summary>
        /// Handles a number typed for one bound. v2index 0 sets the minimum and 1 the maximum, and
        /// any other index makes the Vector2 indexer throw. The value is converted to SI using the
        /// active property's template name, then the model is updated and a filter command is
        /// dispatched. Nothing happens when there is no active property.
        /// </summary>
        private void UpdateRangeFromValue(float value, int v2index)
        {
            IProperty activeProperty = GetActiveProperty();

            if (activeProperty == null)
                return;

            var propertyName = activeProperty.PropertyTemplate.Name;
            float valueAsSi = (float)m_unitSystemService.ToSIValue(value, propertyName, null);
            var range = PropertyRangeUIHandler.GetPropertyRange();
            if (m_clampValues)
            {
                if (v2index == 0)
                    valueAsSi = Mathf.Max(valueAsSi, range.x);
                else if (v2index == 1)
                    valueAsSi = Mathf.Min(valueAsSi, range.y);
            }

            m_minMaxValues[v2index] = valueAsSi;

            UpdateModel();
            UpdateFilter();
        }
        /// <summary>
        /// Resets one or both bounds to the handler's property range. For example, with range (0,
        /// 100) and current (20, 80), ResetRangeValues(true, false) gives (0, 80). Passing false
        /// for both does nothing.
        /// </summary>
        private void ResetRangeValues(bool min, bool max)
        {
            if (!min && !max)
                return;

            var range = PropertyRangeUIHandler.GetPropertyRange();
            m_minMaxValues = new Vector2(min ? range.x : m_minMaxValues.x, max ? range.y : m_minMaxValues.y);

            UpdateModel();
            UpdateFilter();
        }
        /// <summary>
        /// Slider drag callback. The value arrives normalized and is converted to an absolute
        /// value. It is ignored during UpdateUI so programmatic slider moves do not write back.
        /// </summary>
        private void OnMinChanging(float value)
        {
            if (m_isUpdating)
                return;
            OnMinChanging(value, true);
        }
        /// <summary>
        /// Commit callback. The value is treated as already absolute, is not blocked by
        /// m_isUpdating, and triggers a filter dispatch unless an update is in progress.
        /// </summary>
        private void OnMinChanged(float value)
        {
            OnMinChanging(value, false);
            UpdateFilter();
        }
        private void OnMinChanging(float value, bool normalize)
        {
            value = normalize ? PropertyRangeUIHandler.GetAbsoluteValue(value) : value;
            // Keeps the minimum from passing the maximum. For example, with max 50, a requested
            // min of 70 becomes 50.
            float minMinValue = Mathf.Min(value, m_minMaxValues.y);
            m_minMaxValues = new Vector2(minMinValue, m_minMaxValues.y);
            UpdateModel();
        }
        private void OnMaxChanging(float value)
        {
            if (m_isUpdating)
                return;
            OnMaxChanging(value, true);
        }
        /// <summary>
        /// Commit counterpart of the max drag callback, passing the value through as absolute and
        /// then dispatching the filter.
        /// </summary>
        private void OnMaxChanged(float value)
        {
            OnMaxChanging(value, false);
            UpdateFilter();
        }
        private void OnMaxChanging(float value, bool normalize)
        {
            value = normalize ? PropertyRangeUIHandler.GetAbsoluteValue(value) : value;
            // Keeps the maximum from dropping below the minimum. For example, with min 30, a
            // requested max of 10 becomes 30.
            float maxMinValue = Mathf.Max(value, m_minMaxValues.x);
            m_minMaxValues = new Vector2(m_minMaxValues.x, maxMinValue);
            UpdateModel();
        }
        /// <summary>
        /// Public refresh that notifies OnRangeUpdate subscribers and then re-applies the material.
        /// </summary>
        public void UpdateRange()
        {
            if (m_clampValues)
            {
                if (m_minMaxValues.x > m_minMaxValues.y)
                    m_minMaxValues.x = m_minMaxValues.y;
                if (m_minMaxValues.y < m_minMaxValues.x)
                    m_minMaxValues.y = m_minMaxValues.x;
            }

            OnRangeUpdate?.Invoke(m_minMaxValues);

            UpdateMaterial();
        }
        /// <summary>
        /// Assigns the shared material to whichever of ColorRenderer and Image are set; both may
        /// be. The shader is re-set each call.
        /// </summary>
        private void UpdateMaterial()
        {
            if (ColorRenderer != null)
                ColorRenderer.material = m_colorSetMaterial;

            if (Image != null)
                Image.material = m_colorSetMaterial;

            m_colorSetMaterial.shader = m_colorSetShader;
            Vector2 normalizedRange = PropertyRangeUIHandler.GetNormalizedRange(m_minMaxValues);
            // _NormalizedRange carries the normalized min in x and the normalized max in y. z is 1
            // when inverted and 0 otherwise, and w is 0.
            m_colorSetMaterial.SetVector("_NormalizedRange", new Vector4(normalizedRange.x, normalizedRange.y,
                Convert.ToSingle(m_inverted)));
        }

        /// <summary>
        /// Returns the formatted minimum for index 0 and the formatted maximum for 1. Any other
        /// index yields the literal "0".
        /// </summary>
        private string GetFormattedString(int v2index)
        {
            GetFormattedString(out _, out var min, out var max);
            if (v2index == 0)
            {
                return min;
            }
            else if (v2index == 1)
            {
                return max;
            }
            return "0";
        }

        private string GetFormattedString(out string propertyName, out string min, out string max)
        {
            var unitSystemService = ServiceContainer.Instance.GetService<IUnitSystemService>();
            propertyName = string.Empty;
            IProperty activeProperty = GetActiveProperty();

            // Without an active property, raw values are shown with one decimal; for example,
            // 12.345 becomes "12.3".
            if (activeProperty == null)
            {
                min = m_minMaxValues.x.ToString("F1");
                max = m_minMaxValues.y.ToString("F1");
                return m_minMaxValues.ToString();
            }

            propertyName = activeProperty.Name;
            PropertyRangeResolver.GetRangeString(m_minMaxValues, activeProperty, m_unitSystemService, out min, out max);
            return $"Range Min[{min}] Max[{max}]";
        }

        private IProperty GetActiveProperty()
        {
            return ModelConnectionPropertyHelper.GetActiveProperty(PropertyRangeItemViewModelConnection.ItemViewModel);
        }

        /// <summary>
        /// Looks up the texture for ColorSetName, applies it to the RawImage when present and
        /// always to the material, then refreshes the material's range.
        /// </summary>
        private void OnUpdateTexture()
        {
            Vector2 normalizedRange = PropertyRangeUIHandler.GetNormalizedRange(m_minMaxValues);
            var texture = m_colorSetService.GetTextureFromColorSet(ColorSetName);
            if (Image != null)
            {
                var uvRect = Image.uvRect;
                Image.uvRect.Set(normalizedRange.x, normalizedRange.y, uvRect.width, uvRect.height);
                Image.texture = texture;
                Image.enabled = false;
                Image.enabled = true;
            }
            m_colorSetMaterial.mainTexture = texture;
            UpdateMaterial();
        }
        /// <summary>
        /// Only item view models that implement IPropertyItemViewModel produce a filter command.
        /// The dispatch is asynchronous and is not awaited.
        /// </summary>
        private void UpdateFilter()
        {
            if (m_isUpdating)
                return;
            if (PropertyRangeItemViewModelConnection.ItemViewModel is IPropertyItemViewModel propertyItemViewModel)
            {
                var cmd =
                    new Talneto.LanraTix.Platform.Unity.Commands.CommandDtos.ItemPropertyUpdateFilterCommandDto
                    {
                        ItemDescriptor = new ItemDescriptor(propertyItemViewModel.Item)
                    };
                m_commandBus.DispatchAsync(cmd);
            }
        }
    }
}

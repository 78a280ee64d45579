/*
 * Presents a float display setting to a slider as a value from 0 to 1 between MinValue and
 * MaxValue, converting back to the real range on write.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Serialization;
using System;

namespace Talneto.LanraTix.Platform.Unity.DisplaySettings
{
    public class SliderDisplaySettingsConnection : DisplaySettingsConnection<float>
    {
        public float MinValue { get; set; }
        public float MaxValue { get; set; }

        public SliderDisplaySettingsConnection(Geology.Unity.Services.Interfaces.IDisplayService displayService,
            ICommandBusWithSync commandBus, IIdService idService, string text, string propertyName, float minValue,
            float maxValue) 
            : base(displayService, commandBus, idService, text, propertyName)
        {
	        MinValue = minValue;
	        MaxValue = maxValue;
        }

        public override float GetValue()
        {
            // Example: min 10, max 50 and a stored 30 give 0.5. Equal bounds divide by zero and
            // give NaN or infinity instead of throwing.
            return (base.GetValue() - MinValue) / (MaxValue - MinValue);
        }

        public override void SetValue(float value)
        {
            float currentValue = GetValue();
            float newNormalizedValue = value;
            value = MinValue + value * (MaxValue - MinValue);

            // Writes within 0.001 of the current normalized value are dropped. Inputs outside 0 to
            // 1 are not clamped.
            if (Math.Abs(currentValue - newNormalizedValue) < 0.001f)
                return;

            base.SetValue(value);
        }
    }
}

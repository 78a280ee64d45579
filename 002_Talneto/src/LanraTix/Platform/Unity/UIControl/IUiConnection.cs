using System;

namespace Talneto.LanraTix.Platform.Unity.UIControl
{
    /// <summary>
    /// A UI control with a label and a typed value. Per its own docs, the value lies in the range 0
    /// to 1.
    /// </summary>
    public interface IUiConnection<T>
    {
        /// <summary>
        /// Name of the property.
        /// </summary>
        public string Text { set; get; }

        /// <summary>
        /// Sets the value of what will be shown in the UI.
        /// </summary>
        /// <param name="value"> The value in the range of 0 to 1.</param>
        public void SetValue(T value);
        /// <summary>
        /// Triggers when the stored value changed, this value is not always stored in the view model.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<T>> ModelChanged;

        /// <summary>
        /// Returns the value between 0 and 1 from the the slider/input field component.
        /// </summary>
        public T GetValue();

        /// <summary>
        /// Whether the control is currently active.
        /// </summary>
        public bool IsActive { get; }
    }
}

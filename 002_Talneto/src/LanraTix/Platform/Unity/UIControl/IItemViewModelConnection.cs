namespace Talneto.LanraTix.Platform.Unity.UIControl
{
    /// <summary>
    /// Links a UI element to its item view model.
    /// </summary>
    public interface IItemViewModelConnection
    {
        public Controllers.IItemViewModel ItemViewModel { get; }
    }
    
    /// <summary>
    /// Typed get and set of the value between the view model and the UI.
    /// </summary>
    public interface IItemViewModelConnection<T> : IItemViewModelConnection
    {
        /// <summary>
        ///     <para>
        ///         Get the value of the view model with the type needed from the View model.
        ///     </para>
        /// </summary>
        public T GetValue();
        
        /// <summary>
        ///     <para>
        ///         Set the value of the ui (input field or slider) from a given value.
        ///     </para>
        /// 
        /// </summary>
        /// <param name="value">Value to be set in the connected ui.</param>
        public void SetValue(T value);
    }
}

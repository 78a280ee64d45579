using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;

namespace Talneto.LanraTix.Platform.Unity.Inspector
{
    /// <summary>
    /// Reads a view model's property by name, and changes it by a command that is synced to the
    /// room; the view model takes the value when the command is handled.
    /// </summary>
    public static class ViewModelPropertyController
    {
        public static T GetValue<T>(IItemViewModel viewModel, string propertyName)
            => (T)viewModel.GetType().GetProperty(propertyName).GetValue(viewModel, null);

        public static void SetValue<T>(this IItemViewModel viewModel, string propertyName, T value)
        {
            ServiceContainer.Instance.GetService<ICommandBusWithSync>().DispatchAsync(new ItemPropertyCommandDto<T>
            {
                ItemDescriptor = new ItemDescriptor(viewModel.Item),
                PropertyName = propertyName,
                Value = value
            });
        }
    }
}

/*
 * When the delete button is clicked, sends a delete command for the item held by the view model of
 * the nearest parent ItemToggle.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using UnityEngine;

namespace Talneto.LanraTix.Platform.AR.Controls
{
    public class ItemDelete : MonoBehaviour
    {
        public void DeleteClicked()
        {
            var commandBus = ServiceContainer.Instance.GetService<ICommandBus>();
            var viewModel = (IItemViewModel)GetComponentInParent<ItemToggle>().GameObjectViewModel;
            // If there is no view model, or it has no item, nothing is sent.
            if (viewModel?.Item == null)
            { 
                return;
            }

            // The returned task is not awaited, so the click handler returns without waiting for
            // the delete to finish.
            commandBus.DispatchAsync(new DeleteCommandDto()
            {
                ItemDescriptor = new ItemDescriptor(viewModel.Item)
            });
        }
    }
}

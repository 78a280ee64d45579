/*
 * Pairs an inspector row's factory type and settings DTO with a list of conditions. Conditions are
 * added by chaining AddCondition. Conditional accepts a view model only when it is a TViewModel
 * and every condition holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.UIControl;

namespace Talneto.LanraTix.Platform.Unity.Inspector
{
    /// <summary>
    /// One inspector row: the kind of row (TFactory), its settings, and the conditions a view model
    /// must meet to get it.
    /// </summary>
    public class InspectorRegistration<TViewModel, TFactory, TFactoryDto> : IInspectorRegistration
        where TViewModel : IItemViewModel
        where TFactoryDto : UiItemFactoryDto
    {
        private readonly List<Func<TViewModel, bool>> m_conditions = new List<Func<TViewModel, bool>>();

        public InspectorRegistration(TFactoryDto factoryDto)
        {
            FactoryDto = factoryDto;
        }

        public UiItemFactoryDto FactoryDto { get; }

        public Type GetInspectorItemFactoryType() => typeof(TFactory);

        /// <summary>
        /// Returns the same instance so that several conditions can be chained on one registration.
        /// </summary>
        public InspectorRegistration<TViewModel, TFactory, TFactoryDto> AddCondition(Func<TViewModel, bool> condition)
        {
            m_conditions.Add(condition);
            return this;
        }

        public bool Conditional(IItemViewModel itemViewModel)
            => itemViewModel is TViewModel viewModel && m_conditions.All(condition => condition(viewModel));
    }
}

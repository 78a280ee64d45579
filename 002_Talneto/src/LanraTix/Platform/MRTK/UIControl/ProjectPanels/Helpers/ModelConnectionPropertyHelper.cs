/*
 * Resolves which property drives range display for an item view model, by switching on the view
 * model's concrete type. Log view models return their item directly. Seismic volume and 2D line
 * view models return the first property of their item. Surface and grid view models return their
 * selected property. Log sets get a freshly built property. Any other type, a null view model, or
 * a null item yields null.
 */
namespace Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers
{
    using System.Linq;
    using Core.Objects;
    using Core.Objects.Accessors;
    using static Core.Objects.Property;
    using Geology.Unity.Viewer.ViewModels;
    using Talneto.LanraTix.Platform.Unity.Controllers;
    using Talneto.LanraTix.Platform.Unity.UIControl;

    public static class ModelConnectionPropertyHelper
    {
        public static IProperty GetActiveProperty(IItemViewModel itemViewModel)
        {
            // Covers both a null view model and a view model with no item before any type test
            // runs.
            if (itemViewModel?.Item == null)
                return null;
            switch (itemViewModel)
            {

                case LogSetViewModel logSetViewModel:
                    return GetActiveProperty(logSetViewModel);
                case LogViewModel logItemViewModel:
                    return logItemViewModel.Item;
                case SeismicViewModel seismicViewModel:
                    // LINQ First throws when the collection is empty, so seismic items are
                    // expected to carry at least one property.
                    return seismicViewModel.Item.Properties.First();
                case SeismicLine2DViewModel seismicLine2DViewModel:
                    return seismicLine2DViewModel.Item.Properties.First();
                case SurfaceViewModel surfaceViewModel:
                    return GetActiveProperty(surfaceViewModel);
                case Grid3DViewModel grid3DViewModel:
                    return GetActiveProperty(grid3DViewModel);
            }
            return null;
        }
        public static IProperty GetActiveProperty(Grid3DViewModel grid)
        {
            return grid.GetSelectedProperty().Property;
        }
        public static IProperty GetActiveProperty(SurfaceViewModel surfaceViewModel)
        {
            return surfaceViewModel.GetSelectedProperty().Property;
        }
        /// <summary>
        /// Builds a new Property on every call, with a new item ID and statistics taken from the
        /// log set's display min and max, so callers never get the same instance twice.
        /// </summary>
        public static IProperty GetActiveProperty(LogSetViewModel logSetViewModel)
        {
            var statistics = new Statistics(logSetViewModel.Item.DisplayMin, logSetViewModel.Item.DisplayMax);
            var generatedProperty =
                new Property(ItemId.NewItemId(),
                    new ValuesPropertyAccessor(null, statistics),
                    logSetViewModel.Item.PropertyTemplate);
            // Discreteness and classes come from the first log only. With no logs, the property is
            // non-discrete and its Classes is null.
            var logAttribute = logSetViewModel.Item.Logs.FirstOrDefault();
            generatedProperty.IsDiscrete = logAttribute?.IsDiscrete ?? false;
            generatedProperty.Classes = logAttribute?.Classes;
            return generatedProperty;
        }
    }
}

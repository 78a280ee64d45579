/*
 * Builds the inspector layout for the geology view models by adding, for each view-model type, a
 * series of UI item registrations to the IInspectorService passed in. RegisterViewModels calls
 * ClearRegistrations first and then calls small generic helpers in a fixed order for each type.
 * Each helper adds one or more InspectorRegistration entries. Each entry pairs a factory interface
 * with a DTO that gives a label and, usually, the name of the view-model property the item binds
 * to, written as a string. Some entries carry an AddCondition predicate over x, so the same list
 * can produce different rows depending on the representation, whether there are faults, or the
 * active property. The class keeps no state of its own; all results end up in the service
 * argument.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl;

namespace Talneto.LanraTix.Geology.Unity.Application {
    /// <summary>
    /// Has no fields, and every helper takes only the service and returns nothing, so what ends up
    /// registered depends only on the service and on the order of the calls in RegisterViewModels.
    /// </summary>
    public static class GeologyInspectorRegistration {
        /// <summary>
        /// Each view-model type gets its own block of helper calls, and a type is given only the
        /// rows its block adds. For example, TopViewModel gets Name, Visible, Color, Transparency
        /// and Information, and nothing for surfaces or properties. A view-model type with no block
        /// here gets no registrations from this method.
        /// </summary>
        public static void RegisterViewModels(IInspectorService inspectorService) {
            // Comes before every Register call below, so whatever it removes cannot include the
            // registrations this run adds.
            inspectorService.ClearRegistrations();
            // A well bore gets the shared rows, color and transparency, then the Drilling Events
            // and Animation rows from RegisterWellBore, then Information. It gets no surface or
            // property rows.
            RegisterDefaults<WellBoreViewModel>(inspectorService);
            RegisterColor<WellBoreViewModel>(inspectorService);
            RegisterWellBore<WellBoreViewModel>(inspectorService);
            RegisterInformation<WellBoreViewModel>(inspectorService);

            // Horizon, fault, generic surface, anti-collision plane, micro-seismic, cross section
            // and boundary all use the same five helpers in the same order: defaults, color,
            // surface display rows, information, then the property block.
            RegisterDefaults<HorizonViewModel>(inspectorService);
            RegisterColor<HorizonViewModel>(inspectorService);
            RegisterSurface<HorizonViewModel>(inspectorService);
            RegisterInformation<HorizonViewModel>(inspectorService);
            // Called after RegisterInformation, so for these types the Information registration is
            // added before all of the property rows.
            RegisterSurfaceProperties<HorizonViewModel>(inspectorService);
            
            RegisterDefaults<FaultViewModel>(inspectorService);
            RegisterColor<FaultViewModel>(inspectorService);
            RegisterSurface<FaultViewModel>(inspectorService);
            RegisterInformation<FaultViewModel>(inspectorService);
            RegisterSurfaceProperties<FaultViewModel>(inspectorService);
            
            RegisterDefaults<GenericSurfaceViewModel>(inspectorService);
            RegisterColor<GenericSurfaceViewModel>(inspectorService);
            RegisterSurface<GenericSurfaceViewModel>(inspectorService);
            RegisterInformation<GenericSurfaceViewModel>(inspectorService);
            RegisterSurfaceProperties<GenericSurfaceViewModel>(inspectorService);
            
            RegisterDefaults<AntiCollisionPlaneViewModel>(inspectorService);
            RegisterColor<AntiCollisionPlaneViewModel>(inspectorService);
            RegisterSurface<AntiCollisionPlaneViewModel>(inspectorService);
            RegisterInformation<AntiCollisionPlaneViewModel>(inspectorService);
            RegisterSurfaceProperties<AntiCollisionPlaneViewModel>(inspectorService);
            
            RegisterDefaults<MicroSeismicViewModel>(inspectorService);
            RegisterColor<MicroSeismicViewModel>(inspectorService);
            RegisterSurface<MicroSeismicViewModel>(inspectorService);
            RegisterInformation<MicroSeismicViewModel>(inspectorService);
            RegisterSurfaceProperties<MicroSeismicViewModel>(inspectorService);
            
            RegisterDefaults<CrossSectionViewModel>(inspectorService);
            RegisterColor<CrossSectionViewModel>(inspectorService);
            RegisterSurface<CrossSectionViewModel>(inspectorService);
            RegisterInformation<CrossSectionViewModel>(inspectorService);
            RegisterSurfaceProperties<CrossSectionViewModel>(inspectorService);
            
            RegisterDefaults<BoundaryViewModel>(inspectorService);
            RegisterColor<BoundaryViewModel>(inspectorService);
            RegisterSurface<BoundaryViewModel>(inspectorService);
            RegisterInformation<BoundaryViewModel>(inspectorService);
            RegisterSurfaceProperties<BoundaryViewModel>(inspectorService);

            // Top sets and tops get only the shared name, visibility, color, transparency and
            // information rows.
            RegisterDefaults<TopSetViewModel>(inspectorService);
            RegisterColor<TopSetViewModel>(inspectorService);
            RegisterInformation<TopSetViewModel>(inspectorService);

            RegisterDefaults<TopViewModel>(inspectorService);
            RegisterColor<TopViewModel>(inspectorService);
            RegisterInformation<TopViewModel>(inspectorService);
            
            // Log sets have no RegisterColor call. RegisterLogSetDefault adds its own Transparency
            // slider, so a log set has a transparency row but no Color row.
            RegisterDefaults<LogSetViewModel>(inspectorService);
            RegisterLogSetDefault<LogSetViewModel>(inspectorService);
            RegisterInformation<LogSetViewModel>(inspectorService);
            
            // Seismic volumes also skip RegisterColor. RegisterSeismic adds transparency together
            // with the color-set rows and the inline, crossline and slice sliders.
            RegisterDefaults<SeismicViewModel>(inspectorService);
            RegisterSeismic<SeismicViewModel>(inspectorService);
            RegisterInformation<SeismicViewModel>(inspectorService);

            // Core sets get the shared name and visibility rows, then the core-set color and image
            // rows, then Information.
            RegisterDefaults<CoreSetViewModel>(inspectorService);
            RegisterCoreSet<CoreSetViewModel>(inspectorService);
            RegisterInformation<CoreSetViewModel>(inspectorService);

            // CoreViewModel is the only type here without a RegisterDefaults call, so it gets no
            // Name or Visible row. RegisterCore adds a CoreName row instead. It is also the only
            // type given RegisterReset, which adds its Reset button after Information.
            RegisterCore<CoreViewModel>(inspectorService);
            RegisterInformation<CoreViewModel>(inspectorService);
            RegisterReset<CoreViewModel>(inspectorService);

            // Grid3D is given the most helpers: the shared rows, then grid display toggles and
            // sliders, then Information, then property rows, and last the vertical upscaling
            // slider.
            RegisterDefaults<Grid3DViewModel>(inspectorService);
            RegisterColor<Grid3DViewModel>(inspectorService);
            RegisterGrid3D<Grid3DViewModel>(inspectorService);
            RegisterInformation<Grid3DViewModel>(inspectorService);
            RegisterGrid3DProperties<Grid3DViewModel>(inspectorService);
            RegisterGrid3DUpscaling<Grid3DViewModel>(inspectorService);

            // Areas get just the three shared helpers, as do the geo-referenced image, information
            // point and geo target types below.
            RegisterDefaults<AreaViewModel>(inspectorService);
            RegisterColor<AreaViewModel>(inspectorService);
            RegisterInformation<AreaViewModel>(inspectorService);


            RegisterDefaults<GeoRefImageViewModel>(inspectorService);
            RegisterColor<GeoRefImageViewModel>(inspectorService);
            RegisterInformation<GeoRefImageViewModel>(inspectorService);
            
            // The information-point view model is written fully qualified from the platform
            // namespace; otherwise it gets the same three shared helpers as the other simple
            // types.
            RegisterDefaults<Platform.Unity.InformationPoints.InformationPointViewModel>(inspectorService);
            RegisterColor<Platform.Unity.InformationPoints.InformationPointViewModel>(inspectorService);
            RegisterInformation<Platform.Unity.InformationPoints.InformationPointViewModel>(inspectorService);

            RegisterDefaults<GeoTargetViewModel>(inspectorService);
            RegisterColor<GeoTargetViewModel>(inspectorService);
            RegisterInformation<GeoTargetViewModel>(inspectorService);
            
            // 2D seismic lines follow the seismic-volume pattern without RegisterColor, but their
            // helper registers no inline, crossline or slice sliders.
            RegisterDefaults<SeismicLine2DViewModel>(inspectorService);
            RegisterSeismicLine2D<SeismicLine2DViewModel>(inspectorService);
            RegisterInformation<SeismicLine2DViewModel>(inspectorService);
        }

        /// <summary>
        /// Adds a string row bound to Name and a bool row labelled Visible. The registrations are
        /// typed on IItemViewModel, not T, so they need only that interface and no member specific
        /// to T.
        /// </summary>
        private static void RegisterDefaults<T>(IInspectorService inspectorService)
            where T : IItemViewModel {
            inspectorService.Register<T>(
                new InspectorRegistration<IItemViewModel, IInspectorItemStringFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Name",
                        Property = "Name"
                    }));
            // ItemLabel is the display text and Property is the bound member's name. Here they
            // differ: the label says Visible while the property is ActiveSelf. Because the name is
            // a plain string, renaming ActiveSelf on the view model means editing this string by
            // hand; the compiler will not catch it.
            inspectorService.Register<T>(
                new InspectorRegistration<IItemViewModel, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Visible",
                        Property = "ActiveSelf"
                    }));
        }

        /// <summary>
        /// One string row, labelled and bound to Information. It is called for every type in
        /// RegisterViewModels, usually after the type-specific display rows.
        /// </summary>
        private static void RegisterInformation<T>(IInspectorService inspectorService)
            where T : IItemViewModel {
            inspectorService.Register<T>(
                    new InspectorRegistration<IItemViewModel, IInspectorItemStringFactory, UiItemFactoryDto>(
                        new UiItemFactoryDto {
                            ItemLabel = "Information",
                            Property = "Information"
                        }));
        }

        /// <summary>
        /// Adds a color row bound to Color, then a Transparency row from the visible-slider
        /// factory. Its DTO carries two names: Transparent in VisibleProperty and Opacity in
        /// Property. No MinValue or MaxValue is set, so the slider range comes from the DTO's
        /// defaults.
        /// </summary>
        private static void RegisterColor<T>(IInspectorService inspectorService) where T : IItemViewModel {
            inspectorService.Register<T>(
                new InspectorRegistration<IItemViewModel, IInspectorItemColorFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Color",
                        Property = "Color"
                    }));
            inspectorService.Register<T>(
                new InspectorRegistration<IItemViewModel, IInspectorItemVisibleSliderFactory,
                    UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Transparency",
                        VisibleProperty = "Transparent",
                        Property = "Opacity",
                    }));
        }


        /// <summary>
        /// Adds a Drilling Events toggle bound to ShowDrillingEvents, and an Animation
        /// visible-slider that pairs ShowAnimation with AnimationSpeed. Both registrations name
        /// WellBoreViewModel directly as the type argument; the only caller passes that same type
        /// for T.
        /// </summary>
        private static void RegisterWellBore<T>(IInspectorService inspectorService)
            where T : WellBoreViewModel {
            inspectorService.Register<WellBoreViewModel>(
                new InspectorRegistration<WellBoreViewModel, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Drilling Events",
                        Property = "ShowDrillingEvents",
                    }));

            // AnimationSpeed is limited to 1 through 100, so the lowest speed is 1, not 0.
            // ShowAnimation is held separately from the speed value.
            inspectorService.Register<WellBoreViewModel>(
                new InspectorRegistration<WellBoreViewModel, IInspectorItemVisibleSliderFactory,
                    UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Animation",
                        VisibleProperty = "ShowAnimation",
                        Property = "AnimationSpeed",
                        MinValue = 1,
                        MaxValue = 100
                    }));
        }

        /// <summary>
        /// The Mesh toggle is registered without a condition. The other three rows depend on
        /// x.Item.Representation: Polygon Fill and Polyline size need POLYLINESET, and Point size
        /// needs POINTSET. So a polyline set shows Mesh, Polygon Fill and Polyline size, a point
        /// set shows Mesh and Point size, and any other representation shows only Mesh.
        /// </summary>
        private static void RegisterSurface<T>(IInspectorService inspectorService)
            where T : SurfaceViewModel {
            // These registrations are typed on T rather than IItemViewModel. That lets the
            // condition lambdas below reach Item.Representation through the SurfaceViewModel
            // constraint.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Mesh",
                        Property = "MeshWireframe"
                    }));

            // AddCondition is attached to the registration object itself, so the entry is always
            // registered and the predicate decides whether it applies to a given x.
            inspectorService.Register<T>(
                    new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                        new UiItemFactoryDto {
                            ItemLabel = "Polygon Fill",
                            Property = "PolygonFill"
                        }).AddCondition(x => x.Item.Representation == Representation.POLYLINESET));
            // Polyline size runs from 0.1 to 10. Because the minimum is above zero, the slider
            // cannot set a width of zero.
            inspectorService.Register<T>(
                    new InspectorRegistration<T, IInspectorItemSliderFactory, UiSliderItemFactoryDto>(
                        new UiSliderItemFactoryDto {
                            ItemLabel = "Polyline size",
                            Property = "PolyLineSize",
                            MinValue = 0.1f,
                            MaxValue = 10,
                        }).AddCondition(x => x.Item.Representation == Representation.POLYLINESET));
            // Point size uses the same 0.1 to 10 range as polyline size, but depends on POINTSET
            // instead.
            inspectorService.Register<T>(
                    new InspectorRegistration<T, IInspectorItemSliderFactory, UiSliderItemFactoryDto>(
                        new UiSliderItemFactoryDto {
                            ItemLabel = "Point size",
                            Property = "PointSetSize",
                            MinValue = 0.1f,
                            MaxValue = 10,
                        }).AddCondition(x => x.Item.Representation == Representation.POINTSET));
        }

        /// <summary>
        /// Adds a Property label and a dropdown bound to SelectedPropertyName, then seven rows
        /// gated on ModelConnectionPropertyHelper.GetActiveProperty(x). Description needs an active
        /// property whose Name is not "None". The other six need a property that is not discrete. A
        /// discrete property not named None therefore gives three rows: label, dropdown and
        /// Description. A continuous one gives all nine.
        /// </summary>
        private static void RegisterSurfaceProperties<T>(IInspectorService inspectorService)
            where T : SurfaceViewModel {
            // The only row in this helper with no Property; it sets just ItemLabel.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Property",
                    }));

            // The dropdown binds SelectedPropertyName. The conditions below do not read this
            // string; they get the active property from ModelConnectionPropertyHelper.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyNameFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "Property",
                        Property = "SelectedPropertyName",
                    }));

            // This is the only gated row here that tests the active property's Name against
            // "None"; every other gated row in this helper tests IsDiscrete.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyStringFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Description",
                        Property = "Description",
                    }).AddCondition(x => ModelConnectionPropertyHelper.GetActiveProperty(x).Name != "None"));

            // The ColorSet label, dropdown, invert toggle and range row all share the same
            // not-discrete condition, so they appear or disappear together.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet",
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyColorSetFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet"
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Invert Colorset",
                        Property = "InvertRange",
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            // The range row also gives ColorSet as ColorSetProperty, which ties the range item to
            // the same member the ColorSet dropdown above binds. Unlike the log-set range, it sets
            // no InvertRange name.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyRangeFactory, UiItemPropertyRangeFactoryDto>(
                    new UiItemPropertyRangeFactoryDto {
                        ItemLabel = "Property",
                        Property = "DisplayRange",
                        ColorSetProperty = "ColorSet"
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            // Contours and Steps are also hidden when the active property is discrete.
            inspectorService.Register<T>(
                    new InspectorRegistration<T, IInspectorItemPropertyBoolFactory, UiItemFactoryDto>(
                        new UiItemFactoryDto {
                            ItemLabel = "Contours",
                            Property = "Contours",
                        }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            // Steps binds NrOfContourLines through an int factory. Its condition is the same
            // not-discrete check, not a check on Contours being on, so the Steps row shows even
            // while Contours is off.
            inspectorService.Register<T>(
                    new InspectorRegistration<T, IInspectorItemPropertyIntFactory, UiItemFactoryDto>(
                        new UiItemFactoryDto {
                            ItemLabel = "Steps",
                            Property = "NrOfContourLines"
                        }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));
        }
        
        /// <summary>
        /// Adds transparency, a Cone3D toggle and a 2D Log Rotation slider without conditions, then
        /// a color-set group gated on a property that is not discrete. Unlike the surface property
        /// block, it has no property dropdown or Description. Its color-set rows use the plain
        /// ColorSet, Bool and Range factories rather than the Property-prefixed ones.
        /// </summary>
        private static void RegisterLogSetDefault<T>(IInspectorService inspectorService) where T : LogSetViewModel {
            inspectorService.Register<LogSetViewModel>(
                new InspectorRegistration<LogSetViewModel, IInspectorItemVisibleSliderFactory,
                    UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Transparency",
                        VisibleProperty = "Transparent",
                        Property = "Opacity",
                    }));

            inspectorService.Register<LogSetViewModel>(
                new InspectorRegistration<LogSetViewModel, IInspectorItemBoolFactory,
                    UiItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Cone3D",
                        Property = "Cone3D",
                    }));

            // Rotation runs from 0 to 2π, about 6.283, which is one full turn in radians. PI is
            // cast to float before it is doubled so that the result fits MaxValue.
            inspectorService.Register<LogSetViewModel>(
                new InspectorRegistration<LogSetViewModel, IInspectorItemSliderFactory,
                    UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "2D Log Rotation",
                        Property = "LogRotation",
                        MinValue = 0,
                        MaxValue = (float)System.Math.PI * 2
                    }));

            // This ColorSet label sets no Property. It shares the not-discrete condition with the
            // rows after it, so it is hidden at the same time they are.
            inspectorService.Register<LogSetViewModel>(
                new InspectorRegistration<LogSetViewModel, IInspectorItemLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "ColorSet",
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));
            
            inspectorService.Register<LogSetViewModel>(
                new InspectorRegistration<LogSetViewModel, IInspectorItemColorSetFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet"
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));
            
            inspectorService.Register<LogSetViewModel>(
                new InspectorRegistration<LogSetViewModel, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Invert Colorset",
                        Property = "InvertRange",
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            // This range DTO names InvertRange as well as ColorSet, so the range item is given
            // both member names. The surface and grid range rows leave InvertRange unset.
            inspectorService.Register<LogSetViewModel>(
                new InspectorRegistration<LogSetViewModel, IInspectorItemRangeFactory, UiItemPropertyRangeFactoryDto>(
                    new UiItemPropertyRangeFactoryDto {
                        ItemLabel = "Property",
                        Property = "DisplayRange",
                        ColorSetProperty = "ColorSet",
                        InvertRange = "InvertRange"
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));
        }
        /// <summary>
        /// None of these registrations calls AddCondition, so the color-set, invert, range and
        /// Description rows appear whatever the active property is. The three position sliders use
        /// the seismic visible-slider factory with a discrete-slider DTO and set no minimum or
        /// maximum.
        /// </summary>
        private static void RegisterSeismic<T>(IInspectorService inspectorService)
            where T : SeismicViewModel {
            
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderFactory,
                    UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Transparency",
                        VisibleProperty = "Transparent",
                        Property = "Opacity",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Smooth",
                        Property = "Smooth",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "ColorSet",
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyColorSetFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet"
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Invert Colorset",
                        Property = "InvertRange",
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyRangeFactory, UiItemPropertyRangeFactoryDto>(
                    new UiItemPropertyRangeFactoryDto {
                        ItemLabel = "Property",
                        Property = "DisplayRange",
                        ColorSetProperty = "ColorSet"
                    }));
            
            // Inline pairs ShowI with I, Crossline pairs ShowJ with J, and Slice pairs ShowK with
            // K. Each DTO carries both names, one for the toggle and one for the index.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderSeismicFactory,
                    UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "Inline",
                        VisibleProperty = "ShowI",
                        Property = "I",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderSeismicFactory,
                    UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "Crossline",
                        VisibleProperty = "ShowJ",
                        Property = "J",
                    }));
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderSeismicFactory,
                    UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "Slice",
                        VisibleProperty = "ShowK",
                        Property = "K",
                    }));
            // Here Description has no condition, unlike the surface block, where it needs an
            // active property other than "None".
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyStringFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Description",
                        Property = "Description",
                    }));
        }
        
        
        /// <summary>
        /// Registers the same rows in the same order as RegisterSeismic, but without the three I, J
        /// and K sliders. A 2D line gets transparency, Smooth, the color-set group and Description,
        /// none of them conditional.
        /// </summary>
        private static void RegisterSeismicLine2D<T>(IInspectorService inspectorService)
            where T : SeismicLine2DViewModel {
            
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderFactory,
                    UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Transparency",
                        VisibleProperty = "Transparent",
                        Property = "Opacity",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Smooth",
                        Property = "Smooth",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "ColorSet",
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyColorSetFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet"
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Invert Colorset",
                        Property = "InvertRange",
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyRangeFactory, UiItemPropertyRangeFactoryDto>(
                    new UiItemPropertyRangeFactoryDto {
                        ItemLabel = "Property",
                        Property = "DisplayRange",
                        ColorSetProperty = "ColorSet"
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyStringFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Description",
                        Property = "Description",
                    }));
        }
        
        private static void RegisterGrid3D<T>(IInspectorService inspectorService)
            where T : Grid3DViewModel {
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Mesh",
                        Property = "MeshWireframe"
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Full-Volume",
                        Property = "ShowFull",
                    }));
            
            // Shown only when x.Item.HasFaults is true. A grid without faults gets Mesh,
            // Full-Volume and the five sliders.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Show Faults",
                        Property = "ShowFaults",
                    }).AddCondition(x=>x.Item.HasFaults));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderGridFactory,
                    UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "I-Slice",
                        VisibleProperty = "ShowI",
                        Property = "I",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderGridFactory,
                    UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "J-Slice",
                        VisibleProperty = "ShowJ",
                        Property = "J",
                    }));
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderGridFactory,
                    UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "K-Slice",
                        VisibleProperty = "ShowK",
                        Property = "K",
                    }));
            
            // The fence sliders use the same grid factory and DTO shape as the slices; only the
            // member names change, to ShowIFence/IFence and ShowJFence/JFence.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderGridFactory,
                    UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "I-Fence",
                        VisibleProperty = "ShowIFence",
                        Property = "IFence",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderGridFactory,
                    UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "J-Fence",
                        VisibleProperty = "ShowJFence",
                        Property = "JFence",
                    }));
        }
        
        /// <summary>
        /// Follows RegisterSurfaceProperties, with two differences: Description has no condition,
        /// and a Range Filter toggle bound to PropertyFilter sits between the range row and the
        /// contour rows. A discrete active property therefore gives three rows: label, dropdown and
        /// Description. A continuous one gives all ten.
        /// </summary>
        private static void RegisterGrid3DProperties<T>(IInspectorService inspectorService)
            where T : Grid3DViewModel {
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Property",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyNameFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "Property",
                        Property = "SelectedPropertyName"
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyStringFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Description",
                        Property = "Description",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet",
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyColorSetFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet"
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Invert Colorset",
                        Property = "InvertRange",
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyRangeFactory, UiItemPropertyRangeFactoryDto>(
                    new UiItemPropertyRangeFactoryDto {
                        ItemLabel = "Property",
                        Property = "DisplayRange",
                        ColorSetProperty = "ColorSet"
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));
            
            // Range Filter has no counterpart in the surface property block; it uses the same
            // not-discrete condition as the rows around it.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemPropertyBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Range Filter",
                        Property = "PropertyFilter",
                    }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            inspectorService.Register<T>(
                    new InspectorRegistration<T, IInspectorItemPropertyBoolFactory, UiItemFactoryDto>(
                        new UiItemFactoryDto {
                            ItemLabel = "Contours",
                            Property = "Contours",
                        }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));

            inspectorService.Register<T>(
                    new InspectorRegistration<T, IInspectorItemPropertyIntFactory, UiItemFactoryDto>(
                        new UiItemFactoryDto {
                            ItemLabel = "Steps",
                            Property = "NrOfContourLines"
                        }).AddCondition(x => !ModelConnectionPropertyHelper.GetActiveProperty(x).IsDiscrete));
        }

        /// <summary>
        /// A single grid slider that pairs UseVerticalUpscaling with VerticalUpscaling.
        /// RegisterViewModels calls it last for Grid3D, so this registration comes after the
        /// property rows.
        /// </summary>
        private static void RegisterGrid3DUpscaling<T>(IInspectorService inspectorService) where T : Grid3DViewModel {
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemVisibleSliderGridFactory, UiDiscreteSliderItemFactoryDto>(
                    new UiDiscreteSliderItemFactoryDto {
                        ItemLabel = "Vertical Upscaling",
                        VisibleProperty = "UseVerticalUpscaling",
                        Property = "VerticalUpscaling",
                    }));
        }
        
        /// <summary>
        /// Adds a color-set label and dropdown, an invert toggle, and Brightness and Contrast
        /// sliders. None of them has a condition, and they use the plain factories rather than the
        /// Property-prefixed ones, as the log-set block does.
        /// </summary>
        private static void RegisterCoreSet<T>(IInspectorService inspectorService)
            where T : CoreSetViewModel {
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "ColorSet",
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemColorSetFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet"
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Invert Colorset",
                        Property = "InvertRange",
                    }));

            // Brightness and Contrast both run from -1 to 1, so 0 falls at the middle of each
            // slider.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemSliderFactory, UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Brightness",
                        Property = "Brightness",
                        MinValue = -1,
                        MaxValue = 1,
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemSliderFactory, UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Contrast",
                        Property = "Contrast",
                        MinValue = -1,
                        MaxValue = 1,
                    }));
            
        }
        
        /// <summary>
        /// Starts with a CoreName string row, then repeats the core-set rows, then adds a
        /// Background color row bound to Color and a Background opacity slider. Since cores get no
        /// RegisterColor, this Color binding is their only color row, and its label calls it a
        /// background color.
        /// </summary>
        private static void RegisterCore<T>(IInspectorService inspectorService)
            where T : CoreViewModel {
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemStringFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "CoreName",
                        Property = "CoreName",
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemLabelFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "ColorSet",
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemColorSetFactory, UiDropDownItemFactoryDto>(
                    new UiDropDownItemFactoryDto {
                        ItemLabel = "ColorSet",
                        Property = "ColorSet"
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemBoolFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Invert Colorset",
                        Property = "InvertRange",
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemSliderFactory, UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Brightness",
                        Property = "Brightness",
                        MinValue = -1,
                        MaxValue = 1,
                    }));

            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemSliderFactory, UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Contrast",
                        Property = "Contrast",
                        MinValue = -1,
                        MaxValue = 1,
                    }));
            
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemColorFactory, UiItemFactoryDto>(
                    new UiItemFactoryDto {
                        ItemLabel = "Background color",
                        Property = "Color",
                    }));

            // BackgroundAlpha runs from 0 to 1, so the slider covers the whole alpha range from
            // fully transparent to fully opaque.
            inspectorService.Register<T>(
                new InspectorRegistration<T, IInspectorItemSliderFactory, UiSliderItemFactoryDto>(
                    new UiSliderItemFactoryDto {
                        ItemLabel = "Background opacity",
                        Property = "BackgroundAlpha",
                        MinValue = 0,
                        MaxValue = 1,
                    }));
        }
        
        /// <summary>
        /// Adds a Reset button typed on IItemViewModel. Its Action gets IResetService and
        /// ISessionService from ServiceContainer.Instance each time it runs, not when it is
        /// registered, so both services only need to be available by the time the button is
        /// pressed.
        /// </summary>
        private static void RegisterReset<T>(IInspectorService inspectorService) where T : IItemViewModel {
            inspectorService.Register<T>(
                new InspectorRegistration<IItemViewModel, IInspectorItemButtonFactory, UiItemButtonDto>(
                    new UiItemButtonDto {
                        ItemLabel = "Reset",
                        Type = UIButtonType.Reset,
                        Action = (IItemViewModel viewModel) => {
                            // Reset runs before Write, so the session receives the view model
                            // after the reset. Swapping the two calls would store the values from
                            // before the reset.
                            ServiceContainer.Instance.GetService<IResetService>().ResetViewModel(viewModel);
                            ServiceContainer.Instance.GetService<ISessionService>().Write(viewModel);
                        },
                    }));
        }
    }
}

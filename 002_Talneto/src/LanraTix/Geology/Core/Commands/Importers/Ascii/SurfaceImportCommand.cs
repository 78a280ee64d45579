/*
 * Reads a tokenised ASCII surface file into one or more triangulated surfaces and adds them to the
 * project. ProcessFileContent walks the token rows in key order as a small state machine. An
 * OBJECT TSURFACE row starts a new surface, NODES and TRIANGLES headers switch which kind of data
 * row follows, and UNITS rows update the unit factors applied to later vertices. Each finished
 * surface gets a derived depth property from FakeDepthProperty before the whole batch is added.
 * The SurfaceType property decides whether CreateSurface builds a Horizon, Fault or
 * GenericSurface.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Geology.Core.Enums;
using Talneto.LanraTix.Geology.Core.Objects;
using NaughtyAttributes;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Commands.Import;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Commands.Importers.Ascii
{	
    public abstract class SurfaceImportCommand : BaseImportCommand
    {	
	    /// <summary>
	    /// Must be set before ProcessFileContent runs; it is read once per surface in
	    /// CreateSurface.
	    /// </summary>
	    public SurfaceType SurfaceType { get; set; }
	
	    protected SurfaceImportCommand(string name) : base(name) { }

		/// <summary>
		/// No pre-check of the project is done, so an import always proceeds to parsing.
		/// </summary>
		public override bool DoValidate()
        {
			return true;
		}
		
        public override bool ProcessFileContent()
        {
			// The surface being filled is pushed to the list only when the next TSURFACE row
			// starts or the rows run out.
			List<Surface> surfaces = new List<Surface>();
			Surface surface = null;
			bool bVertices = false;
			bool bTriangles = false;
			var keys = FileComponents.Keys;
            foreach( int key in keys)
            {
				string[] values= FileComponents[ key].ToArray();
				if(values[0].Contains("OBJECT"))//Inline uses objects
                {
					if ( values[1].Contains( "TSURFACE"))
					{
						if(surface != null)
                        {
							surfaces.Add(surface);
                        }
						// The mode flags are cleared so that data rows after the new header are
						// not read as vertices or triangles until a NODES or TRIANGLES row appears
						// again.
						surface = CreateSurface(GetName(values, 2), SurfaceType);
						bVertices = false;
						bTriangles = false;
					}
                }
				else if(values[0].Contains("UNITS"))
                {
					GetUnitFactors(values);
				}
				else if(values[0].Contains("COLOR"))
                {
					// Colour components are read as 0–255 integers and scaled to 0–1, e.g. 255,
					// 128, 0 gives 1, about 0.502, 0.
					int r = System.Convert.ToInt32(values[1], CultureInfo.InvariantCulture);
					int g = System.Convert.ToInt32(values[2], CultureInfo.InvariantCulture);
					int b = System.Convert.ToInt32(values[3], CultureInfo.InvariantCulture);
					int a = 256;
					surface.Color = new Color(r/255f,g/255f,b/255f,a/255f);
				}
				else if(values[0].Contains("NODES"))
                {
					bVertices = true;
					bTriangles = false;
				}
				else if(values[0].Contains("TRIANGLES"))
                {
					bVertices = false;
					bTriangles = true;
				}
				else if(bVertices)
                {
					// Token 0 of a vertex row is skipped; tokens 1–3 are the coordinates, each
					// multiplied by the factor last set by a UNITS row.
					float x = (float)System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture) * xUnitFactor;
					float y = (float)System.Convert.ToDouble(values[2], CultureInfo.InvariantCulture) * yUnitFactor;
					float z = (float)System.Convert.ToDouble(values[3], CultureInfo.InvariantCulture) * zUnitFactor;
					surface.AddVertex(x, y, z);
				}
				else if(bTriangles)
                {
					// Triangle rows hold three vertex indices in tokens 0–2, and these are passed
					// on unscaled.
					int t1 = System.Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
					int t2 = System.Convert.ToInt32(values[1], CultureInfo.InvariantCulture);
					int t3 = System.Convert.ToInt32(values[2], CultureInfo.InvariantCulture);
					surface.AddTriangle(t1, t2, t3);
				}
            }
			if(surface != null)
            {
				surfaces.Add(surface);

			}
			foreach (Surface surf in surfaces)
			{
				this.AddFakeDepthProperty(surf);
			}
			Project.AddRange(surfaces);

            // AddRange runs even with an empty list; the result only reports whether any surface
            // was found.
            return surfaces.Count > 0;
        }

        private Surface CreateSurface(string name, SurfaceType surfaceType)
        {
            Surface surface = null;
            // A SurfaceType outside these three cases leaves the result null. Each new surface
            // takes the next colour from Color.NextColor until a COLOR row replaces it.
            switch (surfaceType)
            {
                case SurfaceType.HORIZON:
                    surface = new Horizon(ItemId.NewItemId()) { Name = name, Color = Color.NextColor() };
                    break;
                case SurfaceType.FAULT:
                    surface = new Fault(ItemId.NewItemId()) { Name = name, Color = Color.NextColor() };
                    break;
                case SurfaceType.GENERIC:
                    surface = new GenericSurface(ItemId.NewItemId()) { Name = name, Color = Color.NextColor() };
                    break;
            }

            return surface;
        }

        /// <summary>
        /// Add a 'fake' depth property which is calculated from the vertices.<br/>
        /// This is needed to:<br/>
        /// - correctly show the horizon texture<br/>
        /// - setting the z-limits based on the visible items<br/>
        /// </summary>
        private void AddFakeDepthProperty(Surface surface)
        {
            // The name comparison ignores case, so an existing "Depth" or "DEPTH" property stops a
            // second one from being added.
            if(surface.Properties.Any(x => x.Name.ToLower() == "depth"))
            {
                return;
            }

            surface.AddProperty(FakeDepthProperty(surface.Trimesh.Vertices));
        }

        public static Property FakeDepthProperty(IEnumerable<Vector3> Verts )
        {
            double zMinDbl, zMaxDbl;
            var v3Array = Verts.ToArray();
            var mappingService = ServiceContainer.Instance.GetService<IMappingService>();
            // The mapping service returns per-vertex UV values and the z range; the u coordinate
            // is then mapped back linearly, e.g. zMin -2000, zMax -1000 and u 0.25 give -1750.
            Vector2[] uvValues = mappingService.MapPropertiesToUV(v3Array, out zMinDbl, out zMaxDbl);
            var zMin = (float)zMinDbl;
            var zMax = (float)zMaxDbl;
            var range = zMax - zMin;

            float[] propValues = uvValues.ToList().ConvertAll(uvValue => zMin + (range * uvValue.x)).ToArray();

            // The statistics reuse the mapped z range, so the property's limits equal the extent
            // reported by the mapping service.
            var statistics = new Property.Statistics(zMin, zMax);
            var accessor = new ValuesPropertyAccessor(propValues, statistics);
            return new Property(ItemId.NewItemId(), accessor, JewelPropertyTemplate.Depth) { Name = "Depth" };
        }
    }
}

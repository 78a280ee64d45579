/*
 * Imports a well and a core set whose images cite a repository blob by its SHA-256 hash. It checks
 * that the well's view model gains a core whose texture, mesh and label are built, and whose label
 * opens a pop-up showing the photo. A second test shows that cores are dropped when their Wellbore
 * names no imported well or their image hash matches no blob held. Cores are matched to wells by
 * name and to photos by hash content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Data.Repository;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Geology.Unity.Viewer.Label;
using Talneto.LanraTix.Platform.MRTK.UIControl.PopUpPanels.Textures;
using Talneto.LanraTix.Platform.Unity.UIControl.PopUpPanels;
using UnityEngine;
using Xunit;

namespace Tests.Geology
{
    public class WellCoreTests
    {
        // A 1x1 PNG: the core photo.
        static readonly byte[] Photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        [Fact]
        public void ACoreOfTheWellShowsItsPhotoAndLabel()
        {
            using var room = new GeologyRoom();
            var well = room.Import(GeologyRoom.Folder("Wells", GeologyRoom.Well("w-1", "W-1", 1000)));
            // The core image cites this blob's own hash, so the photo is found by its content, not
            // by its file name.
            var image = new RepositoryBlob("core.png", "image/png", Photo);
            room.Import(GeologyRoom.Folder("Cores", GeologyRoom.Entity("cs-1", "Cores", "core-set"),
                GeologyRoom.Blob("cores", new CoreSetT { Cores = new List<CoreT> { new() { Name = "Core 1", Wellbore = "W-1", Images = new List<CoreImageT> {
                    new() { Id = "ci-1", Type = "360", StartMd = 500, EndMd = 510, Diameter = 0.1, Image = HashUnion.FromSha256Hash(new Sha256HashT { Data = image.Hash.Bytes.ToList() }) } } } } }),
                GeologyRoom.Folder("images", image)));
            var wellVm = (WellBoreViewModel)room.ViewModel.GetViewModel(well[0]);
            // Assert.Single fails unless exactly one core attaches to the well.
            var core = (CoreViewModel)Assert.Single(wellVm.Cores);
            var coreGo = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(wellVm).transform.Find("Cores").GetChild(0);
            // The core's cone along the well, its photo as the texture, its label with its name and depths.
            Assert.True(GeologyRoom.Until(() => core.Texture != null));
            // A width of 1 shows the texture was decoded from the PNG bytes.
            Assert.Equal(1, core.Texture.width);
            Assert.True(coreGo.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0);
            var label = coreGo.GetComponentInChildren<WellCoreLabelHelper>(true);
            Assert.Equal("Core 1", label.HeaderText.text);
            Assert.Equal("MD = 500.00 m - 510.00 m [10.00 m]", label.SubHeaderText.text);
            Assert.Same(core.Item, label.LabelInfo.Core);
            // Clicking the label's toggle opens the core's pop-up: its photo part shows the core's photo.
            label.LabelInfo.OnButtonClick();
            WellCorePopUpHelper popUp = null;
            // The pop-up is found by scene search; the wait also needs its last created object to
            // carry a texture helper whose material already has a texture.
            Assert.True(GeologyRoom.Until(() => (popUp = UnityEngine.Object.FindObjectOfType<WellCorePopUpHelper>()) != null
                && popUp.CreatedGOs.Count > 0 && popUp.CreatedGOs[^1].GetComponent<WellCoreTextureHelper>()?.MeshRenderer.sharedMaterial.mainTexture != null));
            var photo = popUp.CreatedGOs[^1].GetComponent<WellCoreTextureHelper>();
            // The photo part belongs to the core's first image, matched by ItemId.
            Assert.Equal(core.Item.Images[0].ItemId, photo.WellCoreImage.ItemId);
            Assert.Equal(1, photo.MeshRenderer.sharedMaterial.mainTexture.width);
            Assert.Equal("Core 1", popUp.WellCorePopUp.CoreName);
        }

        // A core of a well the project lacks, or whose photo the repository doesn't hold, is left out.
        [Fact]
        public void CoresOfAnUnknownWellOrWithoutTheirPhotoAreLeftOut()
        {
            using var room = new GeologyRoom();
            var well = room.Import(GeologyRoom.Folder("Wells", GeologyRoom.Well("w-1", "W-1", 1000)));
            var image = new RepositoryBlob("core.png", "image/png", Photo);
            // Builds image entries that differ only in id and cited hash.
            CoreImageT Image(string id, byte[] hash) => new() { Id = id, Type = "360", StartMd = 500, EndMd = 510, Diameter = 0.1, Image = HashUnion.FromSha256Hash(new Sha256HashT { Data = hash.ToList() }) };
            room.Import(GeologyRoom.Folder("Cores", GeologyRoom.Entity("cs-1", "Cores", "core-set"),
                GeologyRoom.Blob("cores", new CoreSetT { Cores = new List<CoreT> {
                    new() { Name = "Core 1", Wellbore = "W-2", Images = new List<CoreImageT> { Image("ci-1", image.Hash.Bytes.ToArray()) } },
                    new() { Name = "Core 2", Wellbore = "W-1", Images = new List<CoreImageT> { Image("ci-2", new byte[32]) } } } }),
                GeologyRoom.Folder("images", image)));
            // Both cores are dropped already in the domain: the single core set holds none, and
            // the well's view model lists none.
            Assert.Empty(Assert.Single(room.Project.FindItems<Talneto.LanraTix.Geology.Core.Objects.CoreSet>()).Cores);
            Assert.Empty(((WellBoreViewModel)room.ViewModel.GetViewModel(well[0])).Cores);
        }
    }
}

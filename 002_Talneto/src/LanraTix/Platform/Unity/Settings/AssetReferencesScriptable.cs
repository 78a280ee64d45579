/*
 * Gathers the prefabs and prefab components the application instantiates into one
 * inspector-editable asset, grouped under headers for windows, information points, step audio,
 * well cores and core logs. The pop-up well core prefabs are held as a list of pairs, so code can
 * pick a prefab by WellCoreImageFormat.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Geology.Unity.Enums;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    public class AssetReferencesScriptable : ScriptableObject
    {
        [Header("HoloWindows")]
        public HoloWindow HoloWindowPrefab;
        public Image2DContainer Image2DContainerPrefab;
        public PDFContainer PDFContainerPrefab;
        public Video2DContainer Video2DContainerPrefab;
        public Model3DContainer Model3DContainerPrefab;

        [Header("Infomation points")]
        public GameObject InformationPointPrefab;
        public GameObject InformationPointTimelinePrefab;
        public GameObject InfoPointContentItemPrefab;

        [Header("StepAudio")]
        public PresentationStepAudioPlayer StepClickAudioPrefab;

        /// <summary>
        /// Each entry pairs a WellCoreImageFormat with its prefab; the list itself does not stop
        /// two entries from sharing a format.
        /// </summary>
        [Header("WellCore types")]
        public List<WellCoreAsset> PopUpWellCoreAssets;

        [Header("Cores")]
        public GameObject CoreLog;
    }

    /// <summary>
    /// Serializable so Unity can show and store its two fields inside the list above.
    /// </summary>
    [Serializable]
    public class WellCoreAsset
    {
        public WellCoreImageFormat WellCoreImageFormat;
        public GameObject PopUpWellCoreAsset;
    }
}

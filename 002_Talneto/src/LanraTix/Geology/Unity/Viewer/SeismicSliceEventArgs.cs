/*
 * Event data naming a seismic view model and a slice given as a string; both are set once in the
 * constructor and cannot change afterwards.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using System;

namespace Talneto.LanraTix.Geology.Unity.Services.Interfaces
{
    public class SeismicSliceEventArgs : EventArgs
    {
        public SeismicViewModel SeismicViewModel { get; }
        public string Slice { get; }

        public SeismicSliceEventArgs(SeismicViewModel seismicViewModel, string slice)
        {
            SeismicViewModel = seismicViewModel;
            Slice = slice;
        }
    }
}

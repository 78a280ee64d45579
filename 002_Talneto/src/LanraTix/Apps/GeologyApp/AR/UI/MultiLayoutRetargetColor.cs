/*
 * Configures the Retarget components of a layout pair so that each one copies a value from a
 * source component to a target every frame. Closures capture the given source and target objects
 * together with the getter and setter. The Image overloads read and write Image.color, which
 * converts implicitly to and from Vector4. The SetTarget overloads connect the landscape parts of
 * source and target with each other, and the portrait parts with each other.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [System.Serializable]
    public class MultiLayoutRetargetColor : MultilayoutUIObject<Retarget>
    {
        public void SetTargetActive<T, K>(T sourceObj, System.Func<T, Vector4> sourceGet, K targetObj, System.Action<K, Vector4> targetSet)
            where T : Component
            where K : Component
        {
            // If no Retarget is reported active, the method returns early and the existing
            // delegates stay unchanged.
            if (GetActive() == null) return;
            // The closure reads sourceObj each frame, so it picks up later changes on that
            // component rather than a snapshot.
            GetActive().source = () => sourceGet(sourceObj);
            GetActive().target = (x) => targetSet(targetObj, x);
        }

        public void SetTargetLandscape<T, K>(T sourceObj, System.Func<T, Vector4> sourceGet, K targetObj, System.Action<K, Vector4> targetSet)
            where T : Component 
            where K : Component
        {
            if (LandscapeObject == null) return;
            LandscapeObject.source = () => sourceGet(sourceObj);
            LandscapeObject.target = (x) => targetSet(targetObj, x);
        }


        public void SetTarget(MultilayoutImage source, MultilayoutButton target)
        {
            // A button is retargeted through the Image on its own GameObject.
            SetTargetLandscape(source?.LandscapeObject, target?.LandscapeObject?.GetComponent<Image>());
            SetTargetPortrait(source?.PortraitObject, target?.PortraitObject?.GetComponent<Image>());
        }

        public void SetTarget(MultilayoutImage source, MultilayoutImage target)
        {
            SetTargetLandscape(source?.LandscapeObject, target?.LandscapeObject);
            SetTargetPortrait(source?.PortraitObject, target?.PortraitObject);
        }

        /// <summary>
        /// Only the landscape Retarget changes here; the portrait one keeps its current delegates.
        /// </summary>
        public void SetTargetLandscape(Image lSource, Image lTarget)
        {
            if (LandscapeObject == null) return;
            LandscapeObject.source = () => lSource.color;
            LandscapeObject.target = (x) => lTarget.color = x;
        }

        public void SetTargetPortrait(Image pSource, Image pTarget)
        {
            if (PortraitObject == null) return;
            PortraitObject.source = () => pSource.color;
            PortraitObject.target = (x) => pTarget.color = x;
        }
    }
}

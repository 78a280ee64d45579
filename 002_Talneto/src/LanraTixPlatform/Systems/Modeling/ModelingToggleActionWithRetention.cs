using Talneto.LanraTixPlatform.Platform.Unity.Extensions;

namespace Talneto.LanraTixPlatform.Systems.Modeling
{
    public abstract class ModelingToggleActionWithRetention : ModelingToggleAction
    {
        /// <summary>
        /// Static, so one retention ID is shared by all actions and survives reloading the objects
        /// that hold it.
        /// </summary>
        public static string RetentionRequirement { get; set; }

        /// <summary>
        /// Used to validate the retention requirement of this modeling action.
        /// i.e. if an action used to have a toggle on, validate this retention ID, and it will enable modeling mode again.
        /// </summary>
        public void ValidateRetention()
        {
            // The action whose ID was stored last turns itself back on; all others stay off.
            if (RetentionRequirement == GetRetentionID())
            {
                SetToggle(true);
            }
        }

        protected override void OnToggle(bool onToggled)
        {
            base.OnToggle(onToggled);
            if (onToggled)
            {
                // Toggling off does not clear the stored ID.
                RetentionRequirement = GetRetentionID();
            }

            OnToggleChanged(onToggled);
        }

        protected abstract string GetRetentionID();
        protected abstract void OnToggleChanged(bool onToggled);
    }
}

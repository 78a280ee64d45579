using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;

namespace Talneto.LanraTix.Platform.Unity.ViewModelAdmin
{
    /// <summary>
    /// Service that handles registration of AdminViewModels
    /// 
    /// Because of restrictions with ZenJect and registration being different between objects we will need one of these per object we intend to use. If you want to add multiple admin classes you can do that if its always the same object like a table having a an admin for that table and per 4 legs an additional admin class.   
    /// </summary>
    public interface IAdminViewModelRegistrationService
    {
        
        /// <summary>
        /// Clears our reference to the registered AdminViewModels
        /// </summary>
        public void ClearAdminViewModels();
        
        /// <summary>
        /// Add the AdminViewModel to the list
        /// </summary>
        /// <param name="adminViewModel"></param>
        public void Add(IAdminViewModel adminViewModel);

        /// <summary>
        /// Attempt to get an AdminViewModel with the name specified in adminName
        /// </summary>
        /// <param name="adminName"></param>
        /// <returns></returns>
        public IAdminViewModel Get(string adminName);

        /// <summary>
        /// Attempt to get an AdminViewModel with the corresponding ViewModel
        /// </summary>
        /// <param name="itemViewModel"></param>
        /// <returns></returns>
        public IAdminViewModel Get(IItemViewModel itemViewModel);
    }
}

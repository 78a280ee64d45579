using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.PopUps;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.PopUpPanels;
using Talneto.LanraTix.Platform.Unity.Utils;
using Photon.Pun;
using UnityEngine;
using Zenject;

/// <summary>
/// A small networkobject used for basic initialization of a core popups on other user clients. Exists on data panel.
/// <para>Is only used to sync the initial remote peer to this device. For updates peers are synced independently. This object is instantiated with photon instantiate.</para>
/// </summary>
public class PopUpNetDataInitializer : MonoBehaviour, IPunInstantiateMagicCallback
{
	#region Private
	
	private object[] m_syncData;

	private IProjectService m_projectService;
	private IWellCorePopUpService m_popUpService;
	private WellCorePopUpFactory.Factory m_wellCoreFactory;
	#endregion
	
	[Inject]
	public void Construct(WellCorePopUpFactory.Factory wellCoreFactory)
	{
		m_wellCoreFactory = wellCoreFactory;
	}
	

	public async void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		// Data layout: 0 and 1 are the first constructor args (string, float), 2 is the pop-up
		// key, 3 a string, 4 a bool.
		m_syncData = info.photonView.InstantiationData;
		// Unlike the core initializer, injection here comes before the project wait.
		PhotonRoom.room.PhotonSyncService.InjectProjectContext(gameObject);
		await WaitProjectReady();
		Init();
	}
	
	/// <summary>
	/// Wait until project service exists, it is not guaranteed to exist as the first scene if you leave a room and re-enter anytime soon.
	/// </summary>
	private async Task WaitProjectReady()
	{
		// The pop-up service is looked up only inside the first loop, so if the project already
		// exists it is found by the second loop instead.
		m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
		
		while (m_projectService == null)
		{
			m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
			m_popUpService = ServiceContainer.Instance.GetService<IWellCorePopUpService>();
			await Task.Delay(100);
		}

		while (m_popUpService == null)
		{
			m_popUpService = ServiceContainer.Instance.GetService<IWellCorePopUpService>();
			await Task.Delay(100);
		}

		while (m_projectService.ProjectViewModel == null)
		{
			await Task.Delay(100);
		}
	}

	/// <summary>
	/// Init the panel, use fetched data to create a wellcore popup object and a wellcore popup panel.
	/// </summary>
	public async void Init()
	{
		WellCorePopUp newWellCorePopUp;
		// An existing pop-up for the key is reused so the same data is not registered twice.
		if (m_popUpService.GetWellCorePopUp((string)m_syncData[2], out WellCorePopUp query))
		{
			newWellCorePopUp = query;
		}
		else
		{
			newWellCorePopUp = new WellCorePopUp((string)m_syncData[0], (float)m_syncData[1],
			    (string)m_syncData[2], (string)m_syncData[3],
			    (bool)m_syncData[4]);
		}
		// If a helper for this key is already in the scene, nothing is created, which keeps one
		// panel per pop-up.
		if (m_popUpService.GetHelperExistsInScene((string) m_syncData[2], out WellCorePopUpHelper helper))
		{
			DebugTools.LogWarning((string) m_syncData[2] + " already exists in the scene not creating. GameObject - " + helper?.name);
			return;
		}
		WellCorePopUpHelper createdHelper = await m_wellCoreFactory.Create(newWellCorePopUp).Create();
		// The pop-up is registered with its created helper so later checks by key find it.
		m_popUpService.AddToDictionary(newWellCorePopUp, createdHelper);
	}
}

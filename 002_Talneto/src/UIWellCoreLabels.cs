using System;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Enums;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Script for displaying info, tween and events regarding core labels. Usually instantiated and injected by <see cref="WellCoreTableTool"/>
/// <para>To update the info on the canvas use the related functions. Not yet finalized. Currently, this isn't designed to support MD depths and such, may need to be updated to update Measured length based on active MD/TVD</para>
/// </summary>
public class UIWellCoreLabels : MonoBehaviour
{
    #region Public fields
    
    /// <summary>
    /// Holds the core summary text; its parent transform is the panel that ShowInfo scales and
    /// Start hides, so the label must sit under that panel.
    /// </summary>
    public TextMeshProUGUI LabelWellCoreInfo;

    public TextMeshProUGUI LabelStartDepth;
    public TextMeshProUGUI LabelEndDepth;
    public TextMeshProUGUI LabelTitle;

    public CanvasGroup LoadingParent;
    public RectTransform LoadingIcon;

    /// <summary>
    /// Kept so ShowInfo can kill a running scale tween before starting the next one, so two scale
    /// tweens never fight over the panel.
    /// </summary>
    public Tween activeTween;
    public CanvasGroup TableLabelsGroup;
    public CanvasGroup SliderGroup;

    public GameObject Mesh;
    
    public float startAlpha = 1;
    
    [Header("Debug info")]
    [SerializeField] private bool m_activeState = false;
    [SerializeField] private bool m_isLoading = false;
    #endregion
    
    #region Private Fields
    
    /// <summary>
    /// The looping bob tween from ShowLoadingIcon; it loops forever, so it has to be killed
    /// explicitly when loading ends.
    /// </summary>
    private Tweener moveTween;
    
    private IUnitSystemService m_unitSystemService;
    private IProjectService m_projectService;
    private WellBoreViewModel m_wellBoreViewModel;
    #endregion
    
    #region Public Properties
    /// <summary>
    /// The core item this behaviour currently displays info about.
    /// </summary>
    public WellCoreItem Core { get; private set; }
    #endregion
    
    [Inject]
    private void Construct(IUnitSystemService unitSystemService, IProjectService projectService)
    {
        m_unitSystemService = unitSystemService;
        m_projectService = projectService;
    }

    public void Awake()
    {
        // Subscribed in Awake, which runs after Zenject injection on this component, so
        // m_unitSystemService is expected to be set here. OnDestroy removes the handler.
        m_unitSystemService.UnitSystemChanged += OnUnitSystemChanged;
    }

    public void OnDestroy()
    {
        if (m_wellBoreViewModel != null)
        {
            // The view model lives longer than this label, so the handler has to be removed or the
            // view model would keep calling SetText on a destroyed label.
            m_wellBoreViewModel.PropertyChanged -= ActiveCoreLogsCollectionChanged;
        }
        if (m_unitSystemService != null)
        {
            m_unitSystemService.UnitSystemChanged -= OnUnitSystemChanged;
        }
    }

    private void OnUnitSystemChanged(object sender, UnitSystemEventArgs e)
    {
        if (Core != null)
        {
            // Reapplying the same core rebuilds every label, so all depths and lengths show in the
            // new unit system.
            SetCore(Core);
        }
    }

    #region Loading

    /// <summary>
    /// The start function of this class. Hide loading while this object starts to hide any loading bars that did not fade out. 
    /// </summary>
    public async void Start()
    {
        HideLoadingIcon(0);
        // The info panel is switched off and scaled to zero height before the first frame, then
        // switched back on after a short wait, so it never flashes at full size.
        LabelWellCoreInfo.transform.parent.gameObject.SetActive(false);
        ShowInfo(false, 0);
        await Task.Delay(100);
        // The object can be destroyed during the delay. Unity's overloaded null check catches
        // this, and without it the rest of the method would touch a dead object.
        if (this == null || gameObject == null)
        {
            Debug.Log("Null");
            return;
        }
        if (LabelWellCoreInfo?.transform == null)
        {
            Debug.Log("Null label parent?");
            return;
        }
        LabelWellCoreInfo.transform.parent.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Check for oversized core every frame, doing this on Update since it should be consistent.
    /// </summary>
    public void Update()
    {
        if (Mesh != null)
        {
            UpdateOverSizedCoreUI();
        }    
    }

    /// <summary>
    /// Set if the panel is currently loading. Loading icons will start to animate if loading. If setting loading to false it will fade out and stop animating.
    /// To use this panel. No core is required to be set. Can be used for any info and pending system.
    /// </summary>
    /// <param name="isLoading">If this info tab is loading or not.</param>
    public void SetLoading(bool isLoading)
    {
        // Repeated calls with the same state are ignored, so the fade and the looping tween are
        // not started twice.
        if (m_isLoading == isLoading)
        {
            return;
        }
        m_isLoading = isLoading;
        if (isLoading)
        {
            ShowLoadingIcon();
        }
        else
        {
            HideLoadingIcon();
        }
    }
    
    /// <summary>
    /// Fades out the loading icon over time.
    /// </summary>
    /// <param name="time">The time it should take to fade.</param>
    private void HideLoadingIcon(float time = 1f)
    {
        if (time <= 0.01f)
        {
            // A zero or near-zero time hides the icon at once and leaves moveTween running. Start
            // relies on this to clear any leftover icon.
            LoadingParent.alpha = 0;
            return;
        }
        LoadingParent.DOFade(0, time);
        if (moveTween != null)
        {
            moveTween.Kill();
        }
        // The icon moves back to its rest position; 15 is the low end of the 15 to 30 bob range
        // that ShowLoadingIcon uses.
        LoadingIcon.DOAnchorPos(new Vector2(0, 15), 1);
    }
    
    /// <summary>
    /// While loading Fades showen the loading icon and animate it towards and away from the camera.
    /// </summary>
    private void ShowLoadingIcon()
    {
        LoadingParent.DOFade(1, 1);
        // SetLoops(-1, Yoyo) repeats forever between the rest position and y 30 until
        // HideLoadingIcon kills it.
        moveTween = LoadingIcon.DOAnchorPos(new Vector2(0, 30), 1).SetLoops(-1, LoopType.Yoyo);
    }
    #endregion
    #region Core setup

    /// <summary>
    /// Check for oversize. This updates the text, which has to be done every frame to keep the MD ove TVD start and end update.
    /// </summary>
    private void UpdateOverSizedCoreUI()
    {
        if (Core?.Core == null)
        {
            return;
        }
        // The visible window is 1 unit tall, centred on the core midpoint shifted by the mesh's
        // local z. Cores no longer than this keep the full start and end depths from SetCore.
        float senstivity = 1;
        // Update the meshes z view based on this collider. Float will just continue to add / substract a few m per second oversized.
        float zOffset = Mesh.transform.localPosition.z;
        if (Core.GetWellCoreLength() <= senstivity)
        {
            return;
        }
        // Example: StartMd 100, length 4, mesh z 0.5 gives mid 102, so the window shown is 102 to
        // 103.
        float midDepth = Core.Image.StartMd + Core.GetWellCoreLength() * 0.5f;
        float viewTop = midDepth + zOffset + senstivity / 2;
        float viewBottom = midDepth + zOffset - senstivity / 2;
        UpdateVisibleCore(viewBottom, viewTop);
    }

    /// <summary>
    /// Sets the text on the well core labels UI. This loads the text based off the current values of its related core.
    /// </summary>
    /// <param name="coreItem">The tool item this script is supposed to display information about.</param>
    public async void SetCore(WellCoreItem coreItem)
    {
        Core = coreItem;
        SetText();
        // The title uses null-conditional access on the well bore, but Image must not be null
        // here.
        LabelTitle.text = coreItem.Core?.WellBore?.Name + " \n" + WellCoreImageTypeList.GetDisplayName(coreItem.Image.CoreType);
        UpdateVisibleCore(coreItem.Image.StartMd, coreItem.Image.StartMd + coreItem.GetWellCoreLength());
        // Both view models can be registered after the core arrives, so the method waits for the
        // core and then its well bore before subscribing.
        await UnityThreadHelperService.WaitUntil(() => m_projectService.ProjectViewModel.GetViewModel(coreItem.Core.ItemId) != null);
        await UnityThreadHelperService.WaitUntil(() => m_projectService.ProjectViewModel.GetViewModel(coreItem.Core.WellBore.ItemId) != null);
        // Calling SetCore again removes the previous handler first, so only one subscriber is kept.
        if (m_wellBoreViewModel != null)
        {
            m_wellBoreViewModel.PropertyChanged -= ActiveCoreLogsCollectionChanged;
        }
        m_wellBoreViewModel = m_projectService.ProjectViewModel.GetViewModel(coreItem.Core.WellBore.ItemId) as WellBoreViewModel;
        m_wellBoreViewModel.PropertyChanged += ActiveCoreLogsCollectionChanged;
        // The text is rebuilt a second time now that the well bore view model is known, so the
        // active log list is added.
        SetText();
    }

    private void SetText()
    {
        // Each value falls back to an empty string when Image is null, but the Type line below
        // still reads Image.CoreType.
        string startMD = Core.Image != null ? m_unitSystemService.ToDisplayString(Core.Image.StartMd, JewelPropertyTemplate.Depth.Name) : String.Empty;
        string endMD = Core.Image != null ? m_unitSystemService.ToDisplayString(Core.Image.EndMd, JewelPropertyTemplate.Depth.Name) : String.Empty;
        string length = Core.Image != null ? m_unitSystemService.ToDisplayString(Core.GetWellCoreLength(), JewelPropertyTemplate.Depth.Name) : String.Empty;
        string diameter = Core.Image != null ? m_unitSystemService.ToDisplayString(Core.Image.Diameter, JewelPropertyTemplate.Diameter.Name) : String.Empty;
        LabelWellCoreInfo.text = "Well: " + Core.Core?.WellBore?.Name + " " +
                                 "\nCore: " + Core.Core?.Name + " " +
                                 "\nStart MD: " + startMD +
                                 " \nEnd MD: " + endMD +
                                 " \nLength: " + length +
                                 " \nDiameter: " + diameter +
                                 " \nType: " + WellCoreImageTypeList.GetDisplayName(Core.Image.CoreType);
        if (m_wellBoreViewModel != null)
        {
            int activeLogCount = m_wellBoreViewModel.ActiveCoreLogs.Count;
            // The heading is singular for one log and plural for more. No heading is added when
            // there are no active logs.
            if (activeLogCount == 1)
            {
                LabelWellCoreInfo.text += "\nLog:";
            } else if (activeLogCount > 1)
            {
                LabelWellCoreInfo.text += "\nLogs:";
            }

            int count = 1;
            foreach (string coreLog in m_wellBoreViewModel.ActiveCoreLogs)
            {
                // Active logs are matched by item id. A log id with no matching LogViewModel would
                // give null here.
                LogViewModel logVM = m_wellBoreViewModel.Logs.FirstOrDefault(l => l.Item.ItemId == coreLog);
                if (logVM.Item.IsDiscrete)
                {
                    LabelWellCoreInfo.text += $"\n{count}. {logVM.Name}";
                }
                else
                {
                    // For continuous logs the display range x and y are shown as min and max,
                    // formatted in the log's own property units.
                    float minRangeValue = logVM.DisplayRange.x;
                    string minRangeString = m_unitSystemService.ToDisplayString(minRangeValue, logVM.Item.PropertyTemplate.Name);
                    float maxRangeValue = logVM.DisplayRange.y;
                    string maxRangeString = m_unitSystemService.ToDisplayString(maxRangeValue, logVM.Item.PropertyTemplate.Name);
                    LabelWellCoreInfo.text += $"\n{count}. {logVM.Name} - ({minRangeString},{maxRangeString})";
                }
                count++;
            }

        }
    }
    
    #endregion
    #region Event handling

    private void ActiveCoreLogsCollectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a change to ActiveCoreLogsString rebuilds the text; other well bore property
        // changes are ignored.
        if (e.PropertyName == nameof(WellBoreViewModel.ActiveCoreLogsString))
        {
            SetText();
        }
    }
    #endregion
    #region UI changes

    /// <summary>
    /// Updates the depth on the info panel.
    /// </summary>
    public void UpdateVisibleCore(float startMd, float endMd)
    {
        string startMDString = m_unitSystemService.ToDisplayString(startMd, JewelPropertyTemplate.Depth.Name);
        string endMDString = m_unitSystemService.ToDisplayString(endMd, JewelPropertyTemplate.Depth.Name);
        LabelStartDepth.text = startMDString ?? "";
        LabelEndDepth.text = endMDString ?? "";
    }
    
    /// <summary>
    /// Shows and hides the panel by scaling it.
    /// </summary>
    public void ShowInfo(bool active, float time = 0.2f)
    {
        m_activeState = active;
        if (activeTween != null)
        {
            activeTween.Kill();
        }
        if (active)
        {
            activeTween = LabelWellCoreInfo.transform.parent.DOScale(Vector3.one, time);
        }
        else
        {
            // Scaling to Vector3.up keeps the height and collapses width and depth to zero, which
            // hides the panel without deactivating it.
            activeTween = LabelWellCoreInfo.transform.parent.DOScale(Vector3.up, time);
        }
    }

    /// <summary>
    /// Sets the alpha of all info UIs to startAlpha - minus alpha. This is used to allow the text to fade out when the info tag is still.
    /// </summary>
    /// <param name="minusAlpha"></param>
    public void SetTransparency(float minusAlpha)
    {
        // Example: startAlpha 1 and minusAlpha 0.3 fade both groups to 0.7 over 0.1 s. Values
        // above startAlpha give a negative alpha, which CanvasGroup clamps to 0.
        float finalAlpha = startAlpha - minusAlpha;
        if (TableLabelsGroup != null)
        {
            TableLabelsGroup.DOFade(finalAlpha, 0.1f);
        }
        if (SliderGroup != null)
        {
            SliderGroup.DOFade(finalAlpha, 0.1f);
        }
    }

    #endregion
}

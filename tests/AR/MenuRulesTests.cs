/*
 * Checks the menu's rules while signed out. The projects button on the project type choice sends
 * the user to sign-in and records the choice screen as the previous state. The demos button lists
 * six local demos. Typing in the list's search bar hides the items whose titles don't match; in
 * the tested case the match ignores case.
 */
using System.Linq;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Platform.Core.Services;
using UnityEngine;
using Xunit;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class MenuRulesTests
    {
        [Fact]
        public void SignedOutProjectsLeadToSignInWhileDemosListTheLocalDemosAndTheSearchFilters()
        {
            using var app = new ARApp();
            Until(() => Shown("SignIn"), "the sign-in screen");
            Navigate(MenuNavigationStateEnum.ProjectTypeSelection);
            var navigation = ServiceContainer.Instance.GetService<IGeologyMenuNavigation>();
            var choice = Find<UIProjectTypeSelection>();
            EngineLoop.RunFrame();

            choice.btnProjects.GetActive().onClick.Invoke();
            Until(() => Shown("SignIn"), "projects need an account");
            // PreviousNavigationState records the screen from which sign-in was entered.
            Assert.Equal(MenuNavigationStateEnum.ProjectTypeSelection, navigation.PreviousNavigationState);

            Navigate(MenuNavigationStateEnum.ProjectTypeSelection);
            Until(() => !navigation.IsMenuSceneChanging, "the menu is idle");
            // Sleeping 600 ms moves the demos tap past the 0.5 s window that follows the earlier
            // projects tap, so only the sketch tap below is ignored.
            System.Threading.Thread.Sleep(600);
            EngineLoop.RunFrame();
            choice.btnDemos.GetActive().onClick.Invoke();
            choice.btnSketch.GetActive().onClick.Invoke(); // a second tap within 0.5 s is ignored
            var list = Find<UIProjectListView>();
            Until(() => Shown("ProjectList") && list.ActiveProjectItems.Count == 6, "the local demos");
            Assert.Equal(ProjectListCategory.Demos, navigation.ListViewType);
            Assert.Equal("1. Simple Geology", list.ActiveProjectItems[1].txtProjectTitle.text);

            // "GEO" still matches "Simple Geology" despite the case difference, and the filter
            // applies at once, with no frame run, by deactivating items rather than removing them.
            list.txtFieldSearchBar.GetActive().text = "GEO";
            Assert.Equal(new[] { "1. Simple Geology" }, list.ActiveProjectItems.Where(i => i.gameObject.activeSelf).Select(i => i.txtProjectTitle.text));
        }
    }
}

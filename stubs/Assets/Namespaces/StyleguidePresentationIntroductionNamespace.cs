// Stand-in for the Styleguide.UX.UI.Main.Scripts.Presentation.Presentation.Introduction.Scripts namespace (another project's style guide UI), imported but not used by the code: it only has to exist.
namespace Styleguide.UX.UI.Main.Scripts.Presentation.Presentation.Introduction.Scripts
{
    internal static class StyleguidePresentationIntroductionNamespace { }
}

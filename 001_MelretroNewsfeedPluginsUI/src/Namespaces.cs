// The focus-hiding draw filter and the message box are the Platform Manager's own, compiled in here too
// (see the project file). ActivityFeedActionRequiredView imports Melretro.Newsfeed.Plugins.UI.Objects for
// the filter, so that namespace is declared below, and both names are aliased for every file.
global using HideFocusRectangleDrawFilter = Melretro.Newsfeed.PlatformManager.Objects.HideFocusRectangleDrawFilter;
global using ApplicationMessageBox = Melretro.Newsfeed.PlatformManager.Dialogs.ApplicationMessageBox;

// Namespaces that NotificationSettings imports but whose types it does not use; declared so that its
// using directives resolve.
namespace Melretro.Newsfeed.Plugins.Helpers
{
}

namespace Melretro.Newsfeed.Shared.Controls
{
}

namespace Melretro.Newsfeed.Plugins.UI.Objects
{
}

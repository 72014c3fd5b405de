// The focus-hiding draw filter is the Platform Manager's own, compiled in here too (see the project
// file). ActivityFeedActionRequiredView imports Melretro.Newsfeed.Plugins.UI.Objects for it, so that
// namespace is declared below and the name is aliased for every file.
global using HideFocusRectangleDrawFilter = Melretro.Newsfeed.PlatformManager.Objects.HideFocusRectangleDrawFilter;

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

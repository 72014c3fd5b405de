// Namespaces that NotificationSettings imports but whose types it does not use; declared so that its
// using directives resolve.
namespace Melretro.Newsfeed.Plugins.Helpers
{
}

namespace Melretro.Newsfeed.Shared.Controls
{
}

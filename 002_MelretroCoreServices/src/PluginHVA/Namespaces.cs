// Productplugins imports the add-in side adapters' namespace, whose types live in the add-ins themselves;
// declared so that its using directive resolves.
namespace PluginHVA.AddInSideAdapters
{
}

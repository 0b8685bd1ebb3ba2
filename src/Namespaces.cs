/*
 * Namespaces that pages import but that hold no types of their own yet.
 */
namespace SydeVex.ViewModels
{
}

namespace SydeVex.Resources
{
}

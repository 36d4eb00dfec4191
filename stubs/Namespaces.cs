// Namespaces of outside libraries that the game imports and uses nothing from.
namespace GameDataEditor
{
}

namespace Miscs
{
}

namespace enums
{
}

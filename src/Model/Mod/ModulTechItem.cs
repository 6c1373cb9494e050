/*
 * Empty subclass of ListedItem that adds no members of its own.
 */
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.Model.Mod
{
    class ModulTechItem:ListedItem
    {

    }
}

using System;

namespace CapstoneProjectCSharp
{
    // Scene node ids as bit flags, so a pick mask matches one kind of node: 0 (map, guards, lights) and 2 (escape point) are given literally.
    [Flags]
    enum ID
    {
        Player = 1 << 0,
        StealableObject = 1 << 2
    }
}

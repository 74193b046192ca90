using USAL;

namespace VirtualAutopilot
{
    /// <summary>
    /// This static class declares no members.
    /// </summary>
    static class SET_RWY
    {
    }
}

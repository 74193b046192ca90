using VirtualAutopilot;    

namespace VirtualAutopilot
{
    /// <summary>
    /// Reserved waypoint id ranges, inclusive at both ends: 0 to 999 for HOLD and 1000 to 1999 for
    /// the landing pattern. An id inside a range must not be modified or removed from the
    /// navigation queue.
    /// </summary>
    class WpReservedIntervals
    {
        /// <summary>
        /// ids de proposito especial dentro de Wpt_inser_Id son reservados,
        /// el wp id corresponde con el intervalo de esas funciones
        /// ej: el wp id = 55 es un wp utilizado por HOLD, por tanto no podra ser modificado ni eliminado
        /// del navigation queue.
        /// </summary>

        public uint HOLDmin = 0;
        public uint HOLDmax = 999;
        public uint LANDPTRNmin = 1000;
        public uint LANDPTRNmax = 1999;

    }
}

/*
 * Mutable data holder with only public fields and no methods; callers set and read each value
 * directly.
 */
using System.Collections.Generic;

namespace HEALER
{
    public sealed class HResCandidate
    {
        public double Level;
        public double Score;
        public double RatioToTrendHigh;
        public int TouchCount;
        public int EpisodeCount;
        public int LocalHighTouches;
        public int ExactTouches;
        public int RejectionTouches;
        public int PeakRun;
        public int Age;
        public double CloseDistance;
        /// <summary>
        /// Starts empty rather than null, so entries can be appended at once.
        /// </summary>
        public List<KeyValuePair<string, double>> Breakdown = new List<KeyValuePair<string, double>>();
    }
}

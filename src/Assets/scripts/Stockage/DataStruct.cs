using System;

namespace Stockage
{
    /// <summary>
    /// Values are implicit by position, so reordering renumbers any stored trigger.
    /// </summary>
    public enum MissionTrigger
    {
        runner,         //distance
        runner_total,   // Total distance
        spender,        // Total coins spenders
        collector,      // Total coins collectors
        stunt,          // Total stunt 
        use,            // Total powers used
        bike,           // Type of bike uneven.
        bike_all,       // All type of bikes.
    };

    /**
        WARNING: Do not redefine this class, it will make UnityEditor crash.
    */
    [Serializable]
    public struct Score
    {
        /// <summary>
        /// These public fields make up the serialized layout of Score.
        /// </summary>
        public int distance;
        public DateTime record_date;
        public DateTime sync_date;
    }
}

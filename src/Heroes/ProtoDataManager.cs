/*
 * Shared, process-wide lists of the map's nodes, node children, obstacles and debris, held in
 * static fields.
 */
using System.Collections.Generic;

namespace Heroes.ProtoModel {
    /// <summary>
    /// Holds the map lists that ProtoQueries searches.
    /// </summary>
    public static class ProtoDataManager {
        /// <summary>
        /// Each list starts empty, and every field is public and can be reassigned.
        /// </summary>
        public static List<NodeData> Nodes = new List<NodeData>();
        public static List<NodeChildData> NodeChildren = new List<NodeChildData>();
        public static List<MapObstacleData> MapObstacleData = new List<MapObstacleData>();
        public static List<MapDebrisData> MapDebrisData = new List<MapDebrisData>();
    }
}

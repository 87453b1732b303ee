namespace Heroes.ProtoModel {
    /// <summary>
    /// One obstacle placement of the map, looked up by index (see ProtoQueries).
    /// </summary>
    public class MapObstacleData {
    }
}

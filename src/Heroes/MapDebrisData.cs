namespace Heroes.ProtoModel {
    /// <summary>
    /// One debris placement of the map, looked up by index (see ProtoQueries).
    /// </summary>
    public class MapDebrisData {
    }
}

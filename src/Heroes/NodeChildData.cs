namespace Heroes.ProtoModel {
    /// <summary>
    /// An entry that hangs under a map node; Parent is that node's Id.
    /// </summary>
    public class NodeChildData {
        public string Parent;
    }
}

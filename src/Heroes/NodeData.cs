namespace Heroes.ProtoModel {
    /// <summary>
    /// One map node: its id and the condition that keeps it locked.
    /// </summary>
    public class NodeData {
        public string Id;
        public LockCondition LockType;
    }
}

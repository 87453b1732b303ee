/*
 * Looks up node, node-child and map records in the lists held by ProtoDataManager. The node and
 * node-child lookups scan those lists in order, so their cost grows with list length. Each call
 * reads the lists as they are at that moment.
 */
using System.Collections.Generic;
using Heroes.ProtoModel;

namespace Heroes {
    public static class ProtoQueries {
        /// <summary>
        /// Returns the first node whose Id equals nodeId under ordinal string comparison. It
        /// returns null when nothing matches or the list is empty.
        /// </summary>
        public static NodeData GetNodeData(string nodeId) {
            int nodeIndex = -1;
            List<NodeData> nodeData = ProtoDataManager.Nodes;
            for (int i = 0; i < nodeData.Count; i++) {
                NodeData data = nodeData[i];
                if (data.Id == nodeId) {
                    nodeIndex = i;
                    break;
                }
            }
            return nodeIndex >= 0 ? nodeData[nodeIndex] : null;
        }

        /// <summary>
        /// Collects every child whose Parent equals nodeParent, in list order. The result is a new
        /// list, which is empty but not null when nothing matches.
        /// </summary>
        public static List<NodeChildData> GetNodeChildData(string nodeParent) {
            List<NodeChildData> childData = ProtoDataManager.NodeChildren;
            List<NodeChildData> needed = new List<NodeChildData>();
            for (int i = 0; i < childData.Count; i++) {
                NodeChildData child = childData[i];
                if (child.Parent == nodeParent) {
                    needed.Add(child);
                }
            }
            return needed;
        }

        /// <summary>
        /// Keeps a child only when a node with the child's Parent id exists and the first such node
        /// is not COMING_SOON. Children with no matching node are dropped. The work is the child
        /// count times the node count.
        /// </summary>
        public static List<NodeChildData> GetMarketingNodeChildren() {
            List<NodeChildData> childData = ProtoDataManager.NodeChildren;
            List<NodeChildData> needed = new List<NodeChildData>();
            List<NodeData> nodeData = ProtoDataManager.Nodes;
            for (int i = 0; i < childData.Count; i++) {
                NodeChildData child = childData[i];
                int nodeIndex = -1;
                for (int j = 0; j < nodeData.Count; j++) {
                    NodeData data = nodeData[j];
                    if (data.Id == child.Parent) {
                        nodeIndex = j;
                        break;
                    }
                }
                if (nodeIndex >= 0) {
                    NodeData data = nodeData[nodeIndex];
                    if (data.LockType != LockCondition.COMING_SOON) {
                        needed.Add(child);
                    }
                }
            }
            return needed;
        }

        /// <summary>
        /// Indexes the list directly, so an index below zero or at or past Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static MapObstacleData GetMapObstacleData(string proto, int index) {
            List<MapObstacleData> dataList = ProtoDataManager.MapObstacleData;
            return dataList[index];
        }

		/// <summary>
		/// Uses the same direct indexing and the same range rule as GetMapObstacleData.
		/// </summary>
		public static MapDebrisData GetMapDebrisData(string proto, int index) {
			List<MapDebrisData> dataList = ProtoDataManager.MapDebrisData;
			return dataList[index];
		}
    }
}

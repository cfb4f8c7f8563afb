/*
 * Keeps a tree of reminder flags keyed by RemindPos. Each node holds observer GameObjects whose
 * active state follows the node's flag. When a position's flag actually changes, its parent is
 * recomputed as the OR of its children, and this climbs the tree while the values keep changing.
 * The map is built on first use with two fixed links, Lobby_TeamBtn above TeamMain_MemberListBtn
 * above TeamMemberList_Pending; any other position gets a node with no parent the first time it is
 * used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public static class RemindMgr
    {
        private class RemindLinkNode
        {
            public readonly RemindPos Pos;
            public RemindLinkNode Parent;
            public List<RemindLinkNode> Child = new List<RemindLinkNode>();

            public bool SetFlag = false;
            public HashSet<GameObject> ObserverList = new HashSet<GameObject>();

            public RemindLinkNode(RemindPos pos) { Pos = pos; }

            public bool Set(bool flag)
            {
                // Returning false when the flag is unchanged is what stops the climb toward the
                // root.
                if (SetFlag == flag) return false;

                SetFlag = flag;

                foreach (var observer in ObserverList)
                {
                    observer.SetActive(flag);
                }

                return true;
            }
        }

        /// <summary>
        /// Stays null until Init runs, and also marks whether Init has run.
        /// </summary>
        static Dictionary<RemindPos, RemindLinkNode> _nodeMap = null;
        /// <summary>
        /// Each observer belongs to one node. Dictionary.Add throws if the same GameObject is
        /// registered twice without being unregistered first.
        /// </summary>
        static Dictionary<GameObject, RemindLinkNode> _observerMap = new Dictionary<GameObject, RemindLinkNode>();


        static void Init()
        {
            if (_nodeMap != null) return;

            _nodeMap = new Dictionary<RemindPos, RemindLinkNode>();

            SetLink(RemindPos.Lobby_TeamBtn, RemindPos.TeamMain_MemberListBtn);
            SetLink(RemindPos.TeamMain_MemberListBtn, RemindPos.TeamMemberList_Pending);
        }

        /// <summary>
        /// Clears every flag and observer but keeps the links between nodes. Observer objects are
        /// not deactivated.
        /// </summary>
        public static void Reset()
        {
            Init();

            foreach (RemindLinkNode value in _nodeMap.Values)
            {
                value.SetFlag = false;
                value.ObserverList.Clear();
            }

            _observerMap.Clear();
        }

        public static void RegisterObserver(RemindPos pos, GameObject targetObject)
        {
            Init();

            if (pos == RemindPos.None) return;

            RemindLinkNode nodeValue;
            if (!_nodeMap.TryGetValue(pos, out nodeValue))
            {
                nodeValue = new RemindLinkNode(pos);
                _nodeMap.Add(pos, nodeValue);
            }

            nodeValue.ObserverList.Add(targetObject);
            _observerMap.Add(targetObject, nodeValue);

            // Brings the new observer in line with the node's current flag straight away.
            targetObject.SetActive(nodeValue.SetFlag);
        }

        public static void UnregisterObserver(GameObject gameObject)
        {
            Init();

            RemindLinkNode nodeValue;
            if (!_observerMap.TryGetValue(gameObject, out nodeValue)) return;

            nodeValue.ObserverList.Remove(gameObject);
            _observerMap.Remove(gameObject);
        }

        public static void Set(RemindPos pos, bool flag)
        {
            Init();

            RemindLinkNode nodeValue;
            if (!_nodeMap.TryGetValue(pos, out nodeValue))
            {
                nodeValue = new RemindLinkNode(pos);
                _nodeMap.Add(pos, nodeValue);
            }

            // Example: Set(TeamMemberList_Pending, true) while it is false sets Pending, then
            // TeamMain_MemberListBtn becomes true, then Lobby_TeamBtn becomes true, activating the
            // observers of all three.
            if (nodeValue.Set(flag)) Set(nodeValue.Parent);
        }

        static void SetLink(RemindPos parentPos, RemindPos childPos)
        {
            RemindLinkNode parentNode;
            if (!_nodeMap.TryGetValue(parentPos, out parentNode))
            {
                parentNode = new RemindLinkNode(parentPos);
                _nodeMap.Add(parentPos, parentNode);
            }

            RemindLinkNode childNode;
            if (!_nodeMap.TryGetValue(childPos, out childNode))
            {
                childNode = new RemindLinkNode(childPos);
                _nodeMap.Add(childPos, childNode);
            }

            parentNode.Child.Add(childNode);
            childNode.Parent = parentNode;
        }

        static void Set(RemindLinkNode targetLinkNode)
        {
            //頂部了
            if (targetLinkNode == null) return;

            // The parent is true if any child is set. A flag set directly on a parent is replaced
            // by this result whenever one of its children changes.
            bool childIsActive = false;
            for (int i = 0; i < targetLinkNode.Child.Count; i++)
            {
                if (!targetLinkNode.Child[i].SetFlag) continue;

                childIsActive = true;

                break;
            }

            if (targetLinkNode.Set(childIsActive))
            {
                Set(targetLinkNode.Parent);
            }
        }
    }
}

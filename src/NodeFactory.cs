/*
 * Looks up node prefabs by NodeType under the Resources path "Nodes/<type>" and answers questions
 * about them. Every public method goes through GetPrefab, which loads a prefab once and keeps it
 * in a static cache. CreateNode instantiates a copy of the prefab. The other methods read
 * components on the uninstantiated prefab itself, which gives the name, description, icon, price,
 * required generation and whether the node blocks movement. Clear empties the cache, so later
 * calls load again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     中央集権化・文明発展（拡張）を想定して定義された工場関数群
/// </summary>
public static class NodeFactory
{
    /// <summary>
    /// Holds only prefabs that loaded successfully. A type whose prefab is missing is never stored,
    /// so each lookup for it calls Resources.Load again and logs the warning again.
    /// </summary>
    private static Dictionary<NodeType, GameObject> _nodePrefabs; // キャッシュ用
    
    static NodeFactory()
    {
        // The capacity equals the number of NodeType values, so caching every type never forces
        // the dictionary to grow.
        _nodePrefabs = new Dictionary<NodeType, GameObject>(Enum.GetValues(typeof(NodeType)).Length);
    }

    /// <summary>
    ///     指定されたタイプのノードプレハブを取得する
    /// </summary>
    /// <param name="type">タイプ</param>
    /// <returns>プレハブ</returns>
    private static GameObject GetPrefab(NodeType type)
    {
        // NOTE: 実際のプレハブ呼び出しはリソース名をTypeに依存させる
        string path = string.Format("Nodes/{0}", type.ToString());
        GameObject prefab = null;

        // The first request for a type loads "Nodes/<type>" from Resources. Later requests for
        // that type return the cached object without touching Resources.
        if (_nodePrefabs.ContainsKey(type))
        {
            prefab = _nodePrefabs[type];
        }
        else
        {
            prefab = Resources.Load<GameObject>(path);
            if (prefab != null)
            {
                _nodePrefabs.Add(type, prefab);
            }
            else
            {
                // NOTE: 実際のゲームでは存在しないノードは来ないので警告が出るのは問題が起きている
                Debug.LogWarning("Node prefab not found at path: " + path);
            }
        }

        return prefab;
    }

    /// <summary>
    ///     Type情報からインスタンスを生成する
    ///     1. Type情報を入力
    ///     2. Type情報が渡されたプレハブからインスタンスを生成する
    ///     3. インスタンスからNodeクラス情報を返却する
    /// </summary>
    /// <param name="type">ノードの情報</param>
    /// <returns>指定されたノードのインスタンス</returns>
    public static Node CreateNode(NodeType type)
    {
        Node ret = null;
        GameObject prefab = GetPrefab(type);
        if (prefab == null)
        {
            Debug.LogWarning("Get node prefab failed, creating empty node.");
            // Falls back to the Empty prefab. If that prefab is also missing, the result stays
            // null and two warnings are logged.
            prefab = GetPrefab(NodeType.Empty);
        }

        if (prefab != null)
        {
            GameObject instance = GameObject.Instantiate(prefab);
            if (instance != null)
            {
                // The result is null when the prefab has no Node component.
                ret = instance.GetComponent<Node>();
            }
        }

        return ret;
    }

    public static string GetName(NodeType type)
    {
        string ret = null;
        GameObject prefab = GetPrefab(type);

        if (prefab != null)
        {
            ret = prefab.GetComponent<Node>().GetTypeName();
        }

        return ret;
    }

    public static string GetDescription(NodeType type)
    {
        string ret = null;
        GameObject prefab = GetPrefab(type);

        if (prefab != null)
        {
            ret = prefab.GetComponent<Node>().GetDescription();
        }

        return ret;
    }

    public static Sprite GetIcon(NodeType type)
    {
        Sprite ret = null;
        GameObject prefab = GetPrefab(type);

        if (prefab != null)
        {
            // The sprite is read from the SpriteRenderer on the prefab itself, not from a spawned
            // instance.
            ret = prefab.GetComponent<SpriteRenderer>().sprite;
        }

        return ret;
    }

    /// <summary>
    ///     指定されたノードの値段を取得する
    /// </summary>
    /// <param name="type">ノードタイプ</param>
    /// <returns>値段（指定されたノードタイプがresourcesに存在しない場合は0）</returns>
    public static int GetPrice(NodeType type)
    {
        int ret = 0;
        GameObject prefab = GetPrefab(type);

        if (prefab != null)
        {
            TownImprovement improvement = prefab.GetComponent<TownImprovement>();
            if (improvement != null)
            {
                // A missing prefab and a prefab without TownImprovement both give 0, so callers
                // cannot tell them apart.
                ret = improvement.Price;
            }
            else
            {
                // NOTE: 中央集権のみを考える場合の設備は、街設備にしか値段をつけないので、自然村は0を返しておく
            }
        }

        return ret;
    }

    /// <summary>
    ///     指定ノードが必要とする世代を取得する
    /// </summary>
    /// <param name="type">ノードタイプ</param>
    /// <returns>
    ///     指定されたノードタイプを配置するのに必要な世代
    ///     （基本は1、上位施設を配置するためには1以上の値が必要となる場合がある）
    /// </returns>
    public static int GetRequiredGeneration(NodeType type)
    {
        int ret = 1;

        GameObject prefab = GetPrefab(type);
        if (prefab != null)
        {
            TownImprovement improvement = prefab.GetComponent<TownImprovement>();
            if (improvement != null)
            {
                // The result stays 1 when the prefab is missing or is not a TownImprovement.
                ret = improvement.RequiredGeneration;
            }
        }

        return ret;
    }

    public static void Clear()
    {
        // Only the cached references are dropped. The next call for each type loads it from
        // Resources again.
        _nodePrefabs.Clear();
    }
    
    public static bool BlocksMovement(NodeType nodeType)
    {
        bool result = false;

        // 一旦 Prefab からコンポーネントを取る

        GameObject prefab = GetPrefab(nodeType);
        if (prefab == null)
        {
            return result;
        }

        Node node = prefab.GetComponent<Node>();
        // Water always blocks. A ClearableNode blocks only when RequiredStrength is above zero: 0
        // lets units pass and 1 blocks. Any other node, and a missing prefab, does not block.
        if (node is Water)
        {
            result = true;
        }
        else
        {
            ClearableNode clearableNode = node as ClearableNode;
            if (clearableNode != null)
            {
                result = clearableNode.RequiredStrength > 0;
            }
        }

        return result;
    }
}

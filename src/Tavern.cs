/*
 * Declares a node type that adds no members to Node.
 */
using UnityEngine;

public class Tavern : Node {
    
}

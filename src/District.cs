/*
 * A node type that adds nothing to the base Node behaviour.
 */
using UnityEngine;

public class District : Node
{
}

/*
 * A road piece that knows its nearby sections and its node objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadSection : MonoBehaviour
{
    public bool tunnel;
    public RoadSection[] neighbours = new RoadSection[0];
    public List<GameObject> nodes = new List<GameObject>();

    public GameObject GetRandomNode()
    {
        // Needs at least one node; LevelEditor.ConfigureRoadNodes gives each section one or more.
        return nodes[Random.Range(0, nodes.Count)];
    }
}

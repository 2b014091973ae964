using System.Collections.Generic;
using UnityEngine;

public static class LevelEditor
{
    // Road sections this far apart or nearer are joined
    private const float sectionSpacing = 10f;

    public static void ConfigureRoads()
    {
        RoadSection[] roads = Object.FindObjectsOfType<RoadSection>();
        foreach (RoadSection road in roads)
        {
            road.neighbours = System.Array.FindAll(roads, other => other != road && Vector3.Distance(road.transform.position, other.transform.position) <= sectionSpacing);
        }
    }

    // A node where each section meets each neighbour, or at its centre when it has none
    public static void ConfigureRoadNodes()
    {
        foreach (RoadSection road in Object.FindObjectsOfType<RoadSection>())
        {
            road.nodes = new List<GameObject>();
            foreach (RoadSection neighbour in road.neighbours)
            {
                AddNode(road, (road.transform.position + neighbour.transform.position) / 2f);
            }
            if (road.neighbours.Length == 0)
            {
                AddNode(road, road.transform.position);
            }
        }
    }

    // The level files hold nothing powered and no code reads power, so there is nothing to join
    public static void ConfigurePower()
    {
    }

    private static void AddNode(RoadSection road, Vector3 position)
    {
        GameObject node = new GameObject("Node");
        node.transform.parent = road.transform;
        node.transform.position = position;
        road.nodes.Add(node);
    }
}

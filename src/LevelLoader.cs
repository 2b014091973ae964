/*
 * Turns a text level file into scene objects: terrain tiles on the Ground layer with box colliders
 * under the given editor object, and road sections under one new City object. If the file is
 * missing, it returns false and cityParents is an empty array, so callers get an array in both
 * cases.
 */
using System.Globalization;
using System.IO;
using UnityEngine;

public static class LevelLoader
{
    // Builds the level file's terrain tiles under terrainEditor and its road sections under a city
    // parent. A line is "terrain NAME X Y Z SIZEX SIZEY SIZEZ" or "road X Y Z [tunnel]"; # comments.
    public static bool LoadLevel(string path, GameObject terrainEditor, out Transform[] cityParents)
    {
        cityParents = new Transform[0];
        if (!File.Exists(path))
        {
            return false;
        }

        Transform city = new GameObject("City").transform;
        cityParents = new Transform[] { city };
        foreach (string line in File.ReadAllLines(path))
        {
            string[] words = line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word begins with # are skipped; words with unknown
            // keywords are ignored too.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }

            if (words[0] == "terrain")
            {
                GameObject tile = new GameObject(words[1]);
                tile.layer = LayerMask.NameToLayer("Ground");
                tile.transform.parent = terrainEditor.transform;
                // Words 2 to 4 give the position and 5 to 7 the collider size, as in "terrain Hill
                // 0 0 0 50 1 50"; a missing word or an unreadable number throws.
                tile.transform.position = ReadVector(words, 2);
                tile.AddComponent<Renderer>();
                tile.AddComponent<BoxCollider>().size = ReadVector(words, 5);
            }
            else if (words[0] == "road")
            {
                GameObject road = new GameObject("Road");
                road.transform.parent = city;
                road.transform.position = ReadVector(words, 1);
                // A road is a tunnel only when a fifth word exists and is exactly "tunnel".
                road.AddComponent<RoadSection>().tunnel = words.Length > 4 && words[4] == "tunnel";
            }
        }
        return true;
    }

    private static Vector3 ReadVector(string[] words, int start)
    {
        return new Vector3(float.Parse(words[start], CultureInfo.InvariantCulture),
            float.Parse(words[start + 1], CultureInfo.InvariantCulture),
            float.Parse(words[start + 2], CultureInfo.InvariantCulture));
    }
}

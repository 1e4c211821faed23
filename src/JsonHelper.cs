/*
 * Lets Unity's JsonUtility, which only serializes objects at the top level, handle lists. Each
 * list is wrapped in a serializable Wrapper whose Items field carries it, so the output has the
 * form {"Items":[...]}, and FromJson expects that same shape.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public static class JsonHelper
{
    public static List<T> FromJson<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        // Only JSON that has an Items field yields a list; other JSON leaves Items unset.
        return wrapper.Items;
    }

    public static string ToJson<T>(List<T> array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(List<T> array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }
    [Serializable]
    class Wrapper<T>
    {
        public List<T> Items;
    }
}

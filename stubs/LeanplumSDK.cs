// Stand-in for the Leanplum analytics SDK: every call is written to the log with its values, and a
// variable keeps the default it was defined with (no server sends another).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LeanplumSDK
{
    public static class Leanplum
    {
        public static void Track(string eventName)
        {
            Debug.Log("Leanplum.Track: " + eventName);
        }

        public static void Track(string eventName, double value)
        {
            Debug.Log("Leanplum.Track: " + eventName + " value " + value);
        }

        public static void Track(string eventName, IDictionary<string, object> parameters)
        {
            Debug.Log("Leanplum.Track: " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }

    public class Var<T>
    {
        public string Name { get; }
        public T Value { get; }

        internal Var(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public static implicit operator T(Var<T> variable) => variable.Value;
    }

    public static class Var
    {
        public static Var<T> Define<T>(string name, T defaultValue)
        {
            Debug.Log("Leanplum.Var.Define: " + name + " = " + defaultValue);
            return new Var<T>(name, defaultValue);
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// Base of the components that a button or an asset calls by method name, configured in the
/// inspector with a list of named string parameters.
/// </summary>
public class GenericCallback : MonoBehaviour {
    [Serializable]
    public class Parameter {
        public string name;
        public string value;
    }

    public Parameter[] parameters = new Parameter[0];
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that can't run them themselves (not MonoBehaviours or inactive ones).
/// </summary>
public class CoroutineExecutioner : MonoBehaviour
{
    public static CoroutineExecutioner instance;

    void Awake()
    {
        instance = this;
    }

    public void ExecuteRoutine(IEnumerator routine)
    {
        StartCoroutine(routine);
    }

    /// <summary>
    /// Stops the given routines and empties the list.
    /// </summary>
    public void StopAllRoutines(List<IEnumerator> routines)
    {
        for (int i = 0; i < routines.Count; i++)
        {
            if (routines[i] != null)
                StopCoroutine(routines[i]);
        }
        routines.Clear();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}

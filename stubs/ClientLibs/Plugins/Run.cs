// Replacement of the "Run" coroutine helper: small working replacement with the member that the
// client scripts call. Run.After runs its action on the first Engine.Step whose clock has passed the
// delay (a delay of 0: the next step), from a coroutine on a hidden object.
using System;
using System.Collections;
using UnityEngine;

public static class Run
{
    private sealed class Runner : MonoBehaviour
    {
    }

    private static Runner runner;

    public static void After(float delay, Action action)
    {
        if (runner == null)
        {
            runner = new GameObject("[Run]").AddComponent<Runner>();
        }
        runner.StartCoroutine(Wait(delay, action));
    }

    private static IEnumerator Wait(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}

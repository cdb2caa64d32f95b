/*
 * Runs a task after a delay in seconds through a coroutine on the given MonoBehaviour; the task
 * never runs if that object is deactivated or destroyed first.
 */
using UnityEngine;
using System.Collections;

public class Timer {

    public delegate void Task();
    static MonoBehaviour behaviour;

    public static void Schedule(MonoBehaviour _behaviour, float delay, Task task)
    {
        behaviour = _behaviour;
        behaviour.StartCoroutine(DoTask(task, delay));
    }

    static IEnumerator DoTask(Task task, float delay)
    {
        yield return new WaitForSeconds(delay);
        task();
    }
}

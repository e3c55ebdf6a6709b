using System.Collections;
using System.Collections.Generic;
using System;
using Common;

/// <summary>
/// Simple coroutines that have a Pause and can be nested by yielding another IEnumerator.
/// </summary>
public static class CoroutineManager
{
    static List<IEnumerator> coroutines = new List<IEnumerator>();
    private static List<IEnumerator> routinesToRemove = new List<IEnumerator>();

    /// <summary>
    /// Runs this coroutine to completion.
    /// </summary>
    public static void Add(IEnumerator routine)
    {
        //add the coroutine to the list
        coroutines.Add(routine);
    }

    public static void Update()
    {
        foreach (var c in coroutines.ToArray())
        {     
            //if the current coroutine has enumerated a sub coroutine
            IEnumerator subroutine = c.Current as IEnumerator;
            if (subroutine != null)
            {
                //if the sub coroutine has finished executing move to the next coroutine
                if (!Step(subroutine) && !c.MoveNext())
                {
                    //remove the main coroutine since it has been executed
                    routinesToRemove.Add(c);
                }
            }
            //else if the current coroutine is a regular coroutine execute it, and remove it once it has ended
            else if (!c.MoveNext())
            {
                routinesToRemove.Add(c);
            }
        }

        //if any coroutines have finshed executing remove them from the list
        CleanUp();
    }

    /// <summary>
    /// Moves the routine's innermost running sub coroutine on; the routine itself moves once that has ended.
    /// </summary>
    private static bool Step(IEnumerator routine)
    {
        IEnumerator subroutine = routine.Current as IEnumerator;
        return (subroutine != null && Step(subroutine)) || routine.MoveNext();
    }

    /// <summary>
    /// Waits the specified amount of time in seconds.
    /// Use sparingly, because it waste processor time by polling system clock
    /// </summary>
    /// <param name="time">The time.</param>
    public static IEnumerator Pause(float time)
    {
        DateTime lastTime = Time.systemClock.Now.UtcDateTime;
        TimeSpan delta = new TimeSpan(0,0,0,0,(int)(time*1000));
        while(delta.TotalMilliseconds > 0)
        {
            yield return 0;
            DateTime now = Time.systemClock.Now.UtcDateTime;
            delta -= (now - lastTime);
            lastTime = now;
        }
    }
    
    /// <summary>
    /// Remove coroutines that have finished from the list
    /// </summary>
    private static void CleanUp()
    {
        //remove executed coroutines from the list
        foreach (IEnumerator coroutine in routinesToRemove)
        {
            coroutines.Remove(coroutine);
        }

        routinesToRemove.Clear();
    }
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System;
/// <summary>
/// Runs queued callbacks one at a time, in order, on a background thread.
/// </summary>
public class QueueWorkItem
{
    private Queue<Work> works = new Queue<Work>();

    System.Threading.Thread Wacher;

    private class Work
    {
        public WaitCallback callback;
        public object parameter;

    }

    public void QueueWork(WaitCallback callback, object arg,Action<object> OnComplete = null)
    {
        var wargs = new WorkItemArg() { Arg = arg, CB = OnComplete };
        WorkItemArgManager.SetData(wargs);
        works.Enqueue(new Work()
        {
            callback = callback,
            parameter = wargs
        });
        // A thread starts only when this is the sole item or the last thread has ended. On the
        // first call Count is 1, so a null Wacher is never read.
        if (works.Count == 1 || !Wacher.IsAlive)
        {
            Wacher = new Thread(new ThreadStart(() => { WorkWacher(); }));
            Wacher.Start();
        }
    }

    private void WorkWacher()
    {
        while (works.Count > 0)
        {
            // Peeking and dequeuing only after the callback keeps Count above zero while work
            // runs. A concurrent QueueWork therefore does not start a second thread.
            var work = works.Peek();
            try
            {
                work.callback(work.parameter);
            }
            catch (Exception ex)
            {
                // The failure is logged locally and to the server, and the loop moves on to the
                // next item.
                Debug.LogError("queue error " + ex.Message + "\n" + ex.StackTrace);
                LogToServer.Log("queue error ", ex.Message + "\n" + ex.StackTrace);
            }
            works.Dequeue();
        }
    }


}

/*
 * Runs queued callbacks one after another on a single background thread. Each argument is wrapped
 * with its OnComplete in a WorkItemArg, registered with WorkItemArgManager, and handed to the
 * callback. The running item stays at the queue head, so Count includes it, and the thread ends
 * once a dequeue leaves the queue empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System;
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
        var workItem = new WorkItemArg() { Arg = arg, CB = OnComplete };
        WorkItemArgManager.SetData(workItem);
        lock (works)
        {
            works.Enqueue(new Work()
            {
                callback = callback,
                parameter = workItem
            });
            // A thread starts only when this is the sole item: a running thread takes the others,
            // and it decides to end under the same lock.
            if (works.Count == 1)
            {
                Wacher = new Thread(new ThreadStart(() => { WorkWacher(); }));
                Wacher.Start();
            }
        }
    }

    private void WorkWacher()
    {
        Work work;
        lock (works)
            work = works.Peek();
        while (work != null)
        {
            try
            {
                work.callback(work.parameter);
            }
            catch (Exception ex)
            {
                Debug.LogError("queue error " + ex.Message + "\n" + ex.StackTrace);
                LogToServer.Log("queue error ", ex.Message + "\n" + ex.StackTrace);
            }
            lock (works)
            {
                works.Dequeue();
                work = works.Count > 0 ? works.Peek() : null;
            }
        }
    }


}

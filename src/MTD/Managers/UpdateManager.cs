using System;
using System.Collections.Generic;
using UnityEngine;

namespace MTD.Managers
{
    /// <summary>
    /// Runs periodic jobs on real time for their owner objects, so list rows need no update loop
    /// of their own. A row clears its jobs when it is disposed.
    /// </summary>
    public class UpdateManager : MonoBehaviour
    {
        class UpdateJob
        {
            public GameObject Owner;
            public float Interval;
            public float Countdown;
            public Action Job;
        }

        readonly List<UpdateJob> _jobs = new List<UpdateJob>();

        public void AddUpdateJob(GameObject owner, float interval, Action job)
        {
            _jobs.Add(new UpdateJob { Owner = owner, Interval = interval, Countdown = interval, Job = job });
        }

        public void ClearUpdateJob(GameObject owner)
        {
            _jobs.RemoveAll(x => x.Owner == owner);
        }

        public void Update()
        {
            // A copy, since a job may clear jobs while the list is walked.
            foreach (var job in _jobs.ToArray())
            {
                job.Countdown -= Time.unscaledDeltaTime;
                if (job.Countdown <= 0f)
                {
                    job.Countdown = job.Interval;
                    job.Job();
                }
            }
        }
    }
}

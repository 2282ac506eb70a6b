/*
 * Runs ThreadFunction on its own thread. Start calls OnStart on the caller's thread and then
 * starts the worker, which sets IsDone when ThreadFunction returns or throws. The owner polls
 * Finish, which runs OnFinish once on the polling thread unless the job was aborted.
 */
using UnityEngine;
using System;
using System.Threading;

public class ThreadedJob
{
        private bool m_IsDone = false;  
        /// <summary>
        /// Lock object for IsDone and IsRunning, which both the worker and the polling thread read
        /// and write.
        /// </summary>
        private object m_Handle = new object();
        private Thread m_Thread = null;
        private bool m_IsRunning = false;
        private bool isAborted = false;

        public bool IsDone
        {
            get
            {
                bool tmp;
                lock (m_Handle)
                {
                    tmp = m_IsDone;
                }
                return tmp;
            }
            set
            {
                lock (m_Handle)
                {
                    m_IsDone = value;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                bool tmp;
                lock (m_Handle)
                {
                    tmp = m_IsRunning;
                }
                return tmp;
            }
            set
            {
                lock (m_Handle)
                {
                    m_IsRunning = value;
                }
            }
        }

        public virtual void Start()
        {
            // A second Start while the job is running is ignored.
            if (IsRunning) return;
            IsRunning = true;
            isAborted = false;

            OnStart();

            m_Thread = new Thread(Run);
            m_Thread.Start();
        }

        public virtual void Abort()
        {
            isAborted = true;
            m_Thread.Abort();
            OnAbort();
            IsRunning = false;
        }

        public virtual bool Finish()
        {
            if (IsDone)
            {
                if (!isAborted) OnFinish();
                // Cleared so that OnFinish runs once per completed run and Finish returns true
                // only once.
                IsDone = false;
                return true;
            }

            return false;
        }

        protected virtual void ThreadFunction() { }
        protected virtual void OnStart() { }
        protected virtual void OnFinish() { }

        protected virtual void OnAbort() { }

        private void Run()
        {
            // A failing ThreadFunction is reported and still ends the run.
            try { ThreadFunction(); }
            catch (Exception e) { Debug.Log("ThreadedJob exception: " + e.ToString()); }
            // IsDone is set before IsRunning is cleared.
            IsDone = true;
            IsRunning = false;
        }
}

/*
 * Buffers agent talk entries and releases them one at a time: Add keeps only agent lines, and each
 * Next call pushes the oldest queued entry to subscribers of Observe.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Main
{
    public class AgentTalkQueue
    {
        protected Queue<TalkModel> _queue = new Queue<TalkModel>();
        protected Subject<TalkModel> _subject = new Subject<TalkModel>();

        public IObservable<TalkModel> Observe()
        {
            return _subject;
        }

        public void Clear()
        {
            _queue.Clear();
        }

        public void Add(TalkLogModel[] ls)
        {
            for (int i = 0, length = ls.Length; i < length; i++)
            {
                Add(new TalkModel(ls[i]));
            }
        }

        public void Add(TalkLogModel o)
        {
            Add(new TalkModel(o));
        }

        /// <summary>
        /// Lines from any other speaker type are dropped silently, so adding a mixed log array
        /// queues only the agent's lines.
        /// </summary>
        public void Add(TalkModel o)
        {
            if (o.data.speakerType.Equals(SpeakerType.AGENT))
            {
                _queue.Enqueue(o);
            }
        }

        /// <summary>
        /// Returns false without emitting when the queue is empty, so a caller can keep stepping
        /// until it stops.
        /// </summary>
        public bool Next()
        {
            if (_queue.Count <= 0)
            {
                Debug.Log("* COMPLETE");
                return false;
            }
            _subject.OnNext(_queue.Dequeue());
            return true;
        }
    }
}

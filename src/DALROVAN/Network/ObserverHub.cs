/*
 * Delivers events to registered observers one event at a time. fire queues an operation on an
 * OperationQueue, and that operation dispatches each observer to the Unity main thread. The queue
 * only moves on after every observer has called its completion action, so later events wait for
 * earlier ones. SequenceEventArgs pairs an argument with a completion callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace DALROVAN.Network
{
    public sealed class SequenceEventArgs<T>: EventArgs
    {
        private Action _completion;
               
        public SequenceEventArgs(T args, Action completion) {
            this._completion = completion;
            this.args = args;
        }

        public T args { get; private set; }
        
        public void complete() {
            _completion ();
        }
    }

    public sealed class ObserverHub<T>
    {
        private OperationQueue _queue;

        private List<Action<T,Action>> _observers = new List<Action<T,Action>>();

        public ObserverHub (OperationQueue queue)
        {
            _queue = queue;
        }
        
        public ObserverHub ()
        {
            _queue = OperationQueue.sharedQueue;
        }
        
        public void addObserver (Action<T,Action> observer)
        {
            lock (this) {
                _observers.Add (observer);
            }
        }
        
        public void removeObserver (Action<T,Action> observer)
        {
            lock (this) {
                _observers.Remove (observer);
            }
        }
        
        /// <summary>
        /// With no observers, completion runs at once and nothing is queued. Otherwise the observer
        /// count is read when the queued operation runs, not when fire is called. For example, with
        /// two observers, the caller's completion and the queue's operationCompletion run after the
        /// second observer calls back. An observer that never calls its callback stalls the queue.
        /// </summary>
        public void fire (T args, Action completion)
        {
            UnityEngine.Debug.Log(" ObserveHub fir action  :" +args.ToString());
            lock (this) {
                if (_observers.Count > 0) {
                    this._queue.enqueue ((operationCompletion) => {

                        int finishCount = 0;
                        int totalCount = _observers.Count;
                        Action callback = () => {
                            ++finishCount;
                            if (finishCount >= totalCount) {
                                if (completion != null) {
                                    completion ();
                                }
                                operationCompletion ();
                            }
                        };
                        Action<Action<T,Action>> dispatchFunc = (observer) => {
							Dispatcher.main.dispatchAsync(() => {
                                observer (args, callback);                                  
                            });
                        };

                        foreach (var observer in _observers) {
                            dispatchFunc (observer);
                        }
                        // Covers the case where observers were removed between fire and the
                        // operation running, so the queue still moves on.
                        if (totalCount == 0) {
                            callback ();
                        }
                    });
                } else if (completion != null) {
                    completion ();
                }
            }
        }
    }
}

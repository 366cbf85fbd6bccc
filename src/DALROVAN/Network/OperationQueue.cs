/*
 * Runs asynchronous operations strictly one after another. Each operation receives a completion
 * action, and the next operation starts only when that action is called. Operations are started on
 * the Unity main thread through Dispatcher, and a shared static instance serves callers that pass
 * no queue.
 */
using System;
using System.Collections.Generic;

namespace DALROVAN.Network
{
    public class OperationQueue
    {
        #region Var

        private List<Action<Action>> _queue = new List<Action<Action>>();
        private Action<Action> _currentOperation;

        #endregion

        #region Property

        private static OperationQueue _sharedQueue = new OperationQueue ();
        public static OperationQueue sharedQueue {
            get {
                return _sharedQueue;
            }
        }

        #endregion

        #region Function

        public void enqueue (Action<Action> operation)
        {
            lock (_queue) {
                _queue.Add (operation);
                if (_currentOperation == null) {
                    dequeue (); //操作队列开始了
                }
            }
        }

        /// <summary>
        /// Passed to each operation as its completion; when the queue is empty it clears
        /// _currentOperation so that the next enqueue starts immediately.
        /// </summary>
        public void dequeue ()
        {
            lock (_queue) {
                if (_queue.Count == 0) {
                    _currentOperation = null;
                } else {
                    _currentOperation = _queue [0];
                    _queue.RemoveAt (0);

                    Dispatcher.main.dispatchAsync (() => {
                        _currentOperation (dequeue);
                    });
                }
            }
        }
        #endregion
    }
}

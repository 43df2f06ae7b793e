namespace ZENMETRA.Common.Types.Patterns
{
    using ZENMETRA.Common.Localization.Resource;
    using ZENMETRA.Common.Types;
    using ZENMETRA.Common.Types.Trace;
    using ZENMETRA.Common.Utils.Diagnostics.Tracing;
    using ZENMETRA.Common.Utils.Extensions;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Consumer Pattern
    /// </summary>
    /// 
    /// <typeparam name="CI">Consumer item class</typeparam>
    /// <typeparam name="CD">Consumer item data type</typeparam>
    /// 
    /// <example>
    /// internal class LoggerItem<T> : NConsumerItem<T>
    /// { }
    /// 
    /// LoggerConsumer class : <see cref="NConsumer{CI,CD}"/> where CI : <see cref="NConsumerItem{CD}"/>, new()
    ///     {
    ///         <see cref="NConsumer{CI,CD}.NumberOfWorkers"/>(1)
    ///
    ///         <see cref="NConsumer{CI,CD}.GetTaskScheduler()"/>(<see cref="ZENMETRA.Common.Types.ConcurrentScheduler"/>)
    ///     ---------------------
    ///     }
    /// 
    /// </example>
    internal abstract class NConsumer<CI, CD> : IDisposable where CI : NConsumerItem<CD>, new()
    {
        #region Fields


        /// <summary>
        /// This is replaced on each Start and holds the worker tasks of the current run, which Stop
        /// hands on.
        /// </summary>
        private ConcurrentBag<Task> workerList;

        private TaskFactory Factory;
        #endregion

        #region Constructors

        /// <summary>
        /// NConsumer
        /// </summary>
        public NConsumer()
        {
            this.startStopLocker = new Object();
            this.started = false;
        }

        #endregion

        #region Properties

        protected CancellationTokenSource GlobalCancellation { get; private set; }

        protected CancellationToken CancelToken { get; set; }

        protected object startStopLocker { get; private set; }

        protected bool started { get; private set; }

        #endregion

        #region Event handlers

        /// <summary>
        /// Number of workers
        /// </summary>
        /// <returns></returns>
        protected abstract int NumberOfWorkers();

        /// <summary>
        /// Handle worker action with data.
        /// </summary>
        /// <param name="data">Consumer data</param>
        protected abstract void ItemActionExecute(CD data);

        #endregion

        #region Methods

        /// <summary>
        /// Add new worker
        /// </summary>
        private void AddWorker()
        {
            int numberOfWorkers = NumberOfWorkers();

            // Zero or a negative count still gets one worker, so queued items are always consumed.
            if (numberOfWorkers <= 0)
            {
                numberOfWorkers = 1;
            }

            for (int workerIndex = 0; workerIndex < numberOfWorkers; ++workerIndex)
            {
                // Each worker stays in ConsumeQueue until the queue is completed and empty. If
                // CancelToken is already canceled, StartNew never runs the worker.
                this.workerList.Add(this.Factory.StartNew(this.ConsumeQueue, CancelToken));
            }
        }

        /// <summary>
        /// Is cancellation requested
        /// </summary>
        /// <param name="consumeItem"></param>
        /// <returns></returns>
        private bool IsCancelRequested(CI consumeItem)
        {
            if (GlobalCancellation.IsCancellationRequested)
                return true;

            if (consumeItem.CancelToken.Assigned())
                return consumeItem.CancelToken.Value.IsCancellationRequested;

            return false;
        }

        /// <summary>
        /// Consume queue
        /// </summary>
        private void ConsumeQueue()
        {
            // GetConsumingEnumerable blocks while the queue is empty. It ends only after
            // CompleteAdding, once every remaining item is taken, so items queued before Stop are
            // still handled.
            foreach (var consumeItem in queue.GetConsumingEnumerable())
            {
                // After global cancellation the remaining items are not run but marked canceled,
                // so their continuations still fire.
                if (GlobalCancellation.IsCancellationRequested)
                {
                    consumeItem.CompletionSource.SetCanceled();
                    continue;
                }
                try
                {
                    // ItemAction logs and swallows ordinary exceptions itself. The runtime
                    // re-raises a ThreadAbortException at the end of each catch, so it reaches
                    // this catch and marks the item canceled. A cancel of the consumer token then
                    // ends this worker; a cancel of the item's own token lets it go on.
                    consumeItem.ItemAction(consumeItem.Data, consumeItem.CancelToken);
                    consumeItem.CompletionSource.SetResult(null);
                }
                catch (Exception ex)
                {
                    if (ex.ActualExceptionIs<ThreadAbortException>())
                    {
                        consumeItem.CompletionSource.SetCanceled();
                        if (!CancelToken.IsCancellationRequested)
                            Thread.ResetAbort();
                    }
                    else
                    {
                        NTrace.Instance().Error(ex);
                        consumeItem.CompletionSource.TrySetException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// ItemAction
        /// </summary>
        /// <param name="data"></param>
        /// <param name="itemCToken"></param>
        private void ItemAction(CD data, CancellationToken? itemCToken)
        {
            // A false result skips the work. ConsumeQueue still completes the item with a null
            // result, as if it had run.
            if (!CanEnterItemAction(data))
                return;

            // While the item runs, canceling the consumer token aborts this worker thread. If the
            // token is already canceled, Register runs the abort at once. Disposing the
            // registration stops a later cancel from aborting the thread while it serves another
            // item.
            using (CancellationTokenRegistration onThread = CancelToken.Register(Thread.CurrentThread.Abort))
            {
                CancellationTokenRegistration? onItemThread = null;
                try
                {
                    try
                    {
                        // The item's own token aborts the thread the same way. Its registration is
                        // released in finally for the same reason.
                        if (itemCToken.Assigned())
                            onItemThread = itemCToken.Value.Register(Thread.CurrentThread.Abort);

                        ItemActionExecute(data);
                    }
                    catch (Exception ex)
                    {
                        if (!ex.ActualExceptionIs<ThreadAbortException>())
                            NTrace.Instance().Error(ex);
                    }
                }
                finally // Put clean-up code here.
                {
                    if (onItemThread.Assigned())
                    {
                        onItemThread.Value.Dispose();
                        onItemThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// Before stopping queue
        /// </summary>
        protected virtual void BeforeStoppingQueue()
        {
            // method is empty on purpose, we need this for derived classes
        }

        /// <summary>
        /// Before start
        /// </summary>
        protected abstract void BeforeStart();

        /// <summary>
        /// After start
        /// </summary>
        protected abstract void AfterStart();

        /// <summary>
        /// After stopping queue
        /// </summary>
        protected virtual void AfterStopQueuing()
        {
            // method is empty on purpose, we need this for derived classes
        }

        /// <summary>
        /// Can enter item action
        /// </summary>
        /// <param name="data">Consumer data</param>
        /// <returns></returns>
        protected virtual bool CanEnterItemAction(CD data)
        {
            return true;
        }

        /// <summary>
        /// Return task scheduler
        /// </summary>
        /// <returns></returns>
        protected virtual TaskScheduler GetTaskScheduler()
        {
            return TaskScheduler.Default;
        }

        /// <summary>
        /// Queue data
        /// </summary>
        /// <param name="newData">New consumer data</param>
        /// <param name="itemCToken">data item cancellation token</param>
        /// <param name="continuationAction">after consuming contination action</param>
        protected void QueueData(CD newData, CancellationToken? itemCToken = null, Action<Task<object>> continuationAction = null)
        {
            // Every item gets its own completion source, which ConsumeQueue completes.
            TaskCompletionSource<object> completionSource = new TaskCompletionSource<object>();

            // Start replaces the queue, so data added before Start is never consumed. After Stop,
            // Add throws InvalidOperationException because adding is complete. After Dispose the
            // queue is null.
            queue.Add(new CI()
            {
                CancelToken = itemCToken,
                CompletionSource = completionSource,
                ItemAction = ItemAction,
                Data = newData
            });

            // The continuation receives the item's task in whatever state it ends, completed with
            // null or canceled. It runs on the scheduler that is current at this call.
            if (continuationAction.Assigned())
                completionSource.Task.ContinueWith(ca => continuationAction(ca));
        }

        protected List<CI> GetAllRemainingItems()
        {
            List<CI> items = new List<CI>();
            // GetConsumingEnumerable blocks until CompleteAdding, so call this only after Stop. It
            // gets only what running workers have not already taken.
            if (queue.Assigned())
            {
                foreach (var consumeItem in queue.GetConsumingEnumerable())
                {
                    items.Add(consumeItem);
                }
            }
            return items;
        }

        public virtual bool IsStarted()
        {
            lock (startStopLocker)
            {
                return started;
            }
        }
        /// <summary>
        /// Start consumer workers
        /// </summary>
        public void Start()
        {
            // The quick check avoids holding the lock. It is repeated under the lock so that
            // concurrent callers start only once.
            if (IsStarted())
                return;

            lock (startStopLocker)
            {
                if (!started)
                {
                    BeforeStart();

                    // A new queue, token source and worker set are created per run, so a stopped
                    // consumer can be started again.
                    queue = new BlockingCollection<CI>();

                    GlobalCancellation = new CancellationTokenSource();
                    CancelToken = GlobalCancellation.Token;

                    this.workerList = new ConcurrentBag<Task>();
                    this.Factory = new TaskFactory(GetTaskScheduler());

                    AddWorker();

                    AfterStart();

                    // started is set last, so if a hook or a worker start throws, IsStarted stays
                    // false and Start can be called again.
                    started = true;
                }
            }
        }

        /// <summary>
        /// Stop consumer workers
        /// </summary>
        public void Stop(bool fromDestructor)
        {
            if (!IsStarted())
                return;

            lock (startStopLocker)
            {
                if (started)
                {
                    BeforeStoppingQueue();

                    NTrace.Instance().Info(
                        Translator.Translate(
                            ResourceEnum.StoppingCollections));

                    // No new data is accepted after this, and workers finish the remaining items
                    // and then exit. The log messages around this call do not wait for the workers
                    // to end.
                    queue.CompleteAdding();

                    NTrace.Instance().Info(
                        Translator.Translate(
                            ResourceEnum.CollectionsStopped));

                    // A snapshot of the workers from this run.
                    Task[] allTasks = this.workerList.ToArray();

                    CancellationTokenSource globalCancellation = GlobalCancellation;
                    CancellationToken consumerCToken = CancelToken;

                    #region SuccessLogic

                    TaskLibExtensions.SuccessfullExecutionHandler successLogic =
                        new TaskLibExtensions.SuccessfullExecutionHandler(() =>
                        {
                            NTrace.Instance().Info(
                                this.SuccessfullyClosedTasksMsg());
                        });

                    #endregion

                    #region ExceptionLogic

                    TaskLibExtensions.ExceptionHandler errorLogic =
                        new TaskLibExtensions.ExceptionHandler(ex =>
                        {
                            NTrace.Instance().Error(
                                this.UnknownExOccuredClosingTasksMsg(), null);
                        });
                    #endregion

                    allTasks.HandleTaskCancellation(
                        globalCancellation,
                        consumerCToken,
                        successLogic,
                        errorLogic);

                    AfterStopQueuing();

                    started = false;
                }
            }
        }

        protected abstract Lazy<string> SuccessfullyClosedTasksMsg();

        protected abstract Lazy<string> UnknownExOccuredClosingTasksMsg();

        /// <summary>
        /// Add new consumer data
        /// </summary>
        /// <param name="newData">New consumer data</param>
        /// <param name="itemCToken">item cancellation token</param>
        public virtual void AddData(CD newData, CancellationToken? itemCToken = null, Action<Task<object>> continuationAction = null)
        {
            QueueData(newData, itemCToken, continuationAction);
        }

        /// <summary>
        /// Releases ALL resources for this and childclass consumer types of NConsumer
        /// </summary>
        protected virtual void Internal_Dispose(bool fromDestructor)
        {
            Stop(fromDestructor);

            // After disposal these fields are null. Start would create them again.
            queue = null;
            GlobalCancellation = null;


            this.workerList = null;
            this.Factory = null;
        }

        /// <summary>
        /// Release consumer
        /// </summary>
        public void Dispose()
        {
            this.Internal_Dispose(false);
            // The finalizer is suppressed so that Internal_Dispose does not run a second time from
            // it.
            GC.SuppressFinalize(this);
        }
        private BlockingCollection<CI> queue = new BlockingCollection<CI>();

        /// <summary>
        /// Finalization
        /// </summary>
        ~NConsumer()
        {
            this.Internal_Dispose(true);
        }

        #endregion
    }

    /// <summary>
    /// NConsumerItem
    /// </summary>
    /// <typeparam name="CD"></typeparam>
    internal class NConsumerItem<CD>
    {
        public NConsumerItem()
        {

        }

        /// <summary>
        /// Null means the item has no token of its own, and only the consumer token applies.
        /// </summary>
        public CancellationToken? CancelToken { get; internal set; }
        public Action<CD, CancellationToken?> ItemAction { get; internal set; }
        public TaskCompletionSource<object> CompletionSource { get; internal set; }
        public CD Data { get; internal set; }

    }
}

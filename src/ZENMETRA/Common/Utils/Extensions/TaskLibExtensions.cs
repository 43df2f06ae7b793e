#region using

using System;
using System.Threading;
using System.Threading.Tasks;
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils.Diagnostics.Tracing;
using ZENMETRA.Common.Types.Patterns;

#endregion

namespace ZENMETRA.Common.Utils.Extensions
{
	/// <summary>
	/// Perform "Proper" clean up of aborted tasks and threads, when timeouts or any other error occurs.
	/// </summary>
	/// <note>Let aborted tasks and threads be garbage collected as hard as possible</note>
	internal static class TaskLibExtensions
	{
		//  Public Methods ===========================================================================================================
		/// <summary> Run a task that fires continously an action, with an wait interval in between calls </summary>
		/// <param name="action"> Action to be continously executed </param>
		/// <param name="period"> How long to wait until executing the action again </param>
		/// <param name="cancellationToken"> Cancellation token used to determin when no new actions need to happen </param>
		/// <param name="customScheduler"> Scheduler used to start the task </param>
		/// <param name="fireImmediately"> Should the action be invoked right away or after the timespan </param>
		public static async Task PeriodicTask(Action action, TimeSpan period, CancellationToken cancellationToken, TaskScheduler customScheduler, bool fireImmediately = false)
		{
			// Runs one iteration; a cancel while the action runs aborts the thread running it.
			Action taskAction = () =>
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				// The registration is disposed after the action, so a later cancel cannot abort
				// the thread while it waits or does other work.
				using (cancellationToken.Register(Thread.CurrentThread.Abort))
				{
					try
					{
						action();
					}
					catch (Exception ex)
					{
						// Cancellation and thread aborts end this iteration without logging; other
						// exceptions are logged and the loop goes on.
						if (ex.IsCancellationException())
						{
							return;
						}

						NSingleton<NTrace>.Instance().Error(Translator.Translate(ResourceEnum.UnexpectedExpWhilePeriodicTask), ex, false);
					}
				}
			};

			// StartNew with an async lambda returns Task<Task>; awaiting it below only waits until
			// the loop first awaits, so PeriodicTask returns while the loop keeps running.
			var longRunningTask = Task.Factory.StartNew(async () =>
			{
				while (!cancellationToken.IsCancellationRequested)
				{
					// With fireImmediately false the loop waits, then runs; with true it runs,
					// then waits. Example with a 5 second period: runs at about 5, 10, 15 seconds
					// versus 0, 5, 10.
					if (!fireImmediately)
					{
						// A cancel during the delay ends the loop with a canceled task rather than
						// at the while check.
						await Task.Delay(period.TotalMilliseconds.ToInt(), cancellationToken);
					}

					taskAction();

					if (fireImmediately)
					{
						await Task.Delay(period.TotalMilliseconds.ToInt(), cancellationToken);
					}
				}
			}, cancellationToken, TaskCreationOptions.LongRunning, customScheduler);

			await longRunningTask;
		}

		/// <summary> Run a task that fires continously an action, with an wait interval in between calls </summary>
		/// <param name="action"> Action to be continously executed </param>
		/// <param name="period"> How long to wait until executing the action again </param>
		/// <param name="customScheduler"> Scheduler used to start the task </param>
		/// <param name="fireoffImmediately"> Should the action be invoked right away or after the timespan </param>
		public static async Task PeriodicTask(Action action, TimeSpan period, TaskScheduler customScheduler, bool fireoffImmediately = false)
		{
			// CancellationToken.None can never be cancelled, so this loop has no way to stop.
			await PeriodicTask(action, period, CancellationToken.None, customScheduler, fireoffImmediately);
		}

		/// <summary> Check whether a task cancellation has occured. </summary>
		/// <param name="ex">  </param>
		/// <returns> Whether the exception is a task cancellation or not. </returns>
		public static bool IsCancellationException(this Exception ex)
		{
			// Thread aborts count as cancellation too, matching how PeriodicTask stops an action.
			return ex.ActualExceptionIs<OperationCanceledException>() ||
				ex.ActualExceptionIs<TaskCanceledException>() ||
				ex.ActualExceptionIs<ThreadAbortException>();
		}

		/// <summary> Check whether a task has been canceled </summary>
		/// <param name="task"> Task, that might have been canceled </param>
		/// <param name="tokenSource"> Instance of a CancellationTokenSource </param>
		/// <param name="successfulExecution"> Callback when a task cancellation has succeeded </param>
		/// <param name="UnknownExceptionOccured"> Callback if the task was not cancelled with success </param>
		/// <param name="timeoutInSecs"> Wait for a specific amount of time until the operation is done </param>
		[Obsolete("Use overload with params CancellationTokenSource & CancellationToken")]
		public static void HandleTaskCancellation(Task task, CancellationTokenSource tokenSource, SuccessfullExecutionHandler successfulExecution, ExceptionHandler UnknownExceptionOccured, int? timeoutInSecs = null)
		{
			HandleTaskCancellation(new[] { task }, tokenSource, successfulExecution, UnknownExceptionOccured, timeoutInSecs);
		}

		/// <summary> Check whether a task has been canceled </summary>
		/// <param name="tasks"> Task, that might have been canceled </param>
		/// <param name="tokenSource"> Instance of a CancellationTokenSource </param>
		/// <param name="successfulExecution"> Callback when a task cancellation has succeeded </param>
		/// <param name="UnknownExceptionOccured"> Callback if the task was not cancelled with success </param>
		/// <param name="timeoutInSecs"> Wait for a specific amount of time until the operation is done </param>
		[Obsolete("Use overload with params CancellationTokenSource & CancellationToken")]
		public static void HandleTaskCancellation(Task[] tasks, CancellationTokenSource tokenSource, SuccessfullExecutionHandler successfulExecution, ExceptionHandler UnknownExceptionOccured, int? timeoutInSecs = null)
		{
			// A null or empty task list returns without cancelling tokenSource.
			if (tasks.IsNullOrEmpty())
			{
				return;
			}

			try
			{
				if (tokenSource.Assigned())
				{
					// Passing false makes every registered callback run even if one throws; their
					// exceptions are then thrown together.
					tokenSource.Cancel(false);
				}

				// The wait takes no token: a cancelled tokenSource would end it at once.
				if (timeoutInSecs.Assigned())
				{
					Task.WaitAll(tasks, TimeSpan.FromSeconds(timeoutInSecs.Value).TotalMilliseconds.ToInt());
				}
				else
				{
					Task.WaitAll(tasks);
				}
			}
			catch (Exception ex)
			{
				var taskCancelled = IsCancellationException(ex);

				if (taskCancelled)
				{
					if (successfulExecution.Assigned())
					{
						successfulExecution();
					}

					return;
				}

				if (UnknownExceptionOccured.Assigned())
				{
					UnknownExceptionOccured(ex);
				}
			}
		}

        /// <summary> Check whether a task has been canceled </summary>
        /// <param name="task"> Task, that might have been canceled </param>
        /// <param name="tokenSource"> Instance of a CancellationTokenSource </param>
        /// <param name="token">Additional cancellation token </param>
        /// <param name="successfulExecution"> Callback when a task cancellation has succeeded </param>
        /// <param name="UnknownExceptionOccured"> Callback if the task was not cancelled with success </param>
        /// <param name="timeoutInSecs"> Wait for a specific amount of time until the operation is done </param>
        public static void HandleTaskCancellation(Task task, CancellationTokenSource tokenSource, CancellationToken token, SuccessfullExecutionHandler successfulExecution, ExceptionHandler UnknownExceptionOccured, int? timeoutInSecs = null)
        {
            HandleTaskCancellation(new[] { task }, tokenSource, token, successfulExecution, UnknownExceptionOccured, timeoutInSecs);
        }

        /// <summary> Check whether a task has been canceled </summary>
        /// <param name="tasks"> Task, that might have been canceled </param>
        /// <param name="tokenSource"> Instance of a CancellationTokenSource </param>
        /// <param name="token">Additional cancellation token </param>
        /// <param name="successfullExecution"> Callback when a task cancellation has succeeded </param>
        /// <param name="UnknownExceptionOccured"> Callback if the task was not cancelled with success </param>
        /// <param name="timeoutInSecs"> Wait for a specific amount of time until the operation is done </param>
        public static void HandleTaskCancellation(this Task[] tasks, CancellationTokenSource tokenSource, CancellationToken token, SuccessfullExecutionHandler successfullExecution, ExceptionHandler UnknownExceptionOccured, int? timeoutInSecs = null)
        {
            if (tasks.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                if (tokenSource.Assigned())
                {
                    tokenSource.Cancel(false);

                    if (timeoutInSecs.Assigned())
                    {
                        // The wait uses the separate token, so cancelling tokenSource does not
                        // itself end the wait. Example: timeoutInSecs 30 waits up to 30000 ms.
                        Task.WaitAll(tasks, TimeSpan.FromSeconds(timeoutInSecs.Value).TotalMilliseconds.ToInt(), token);
                    }
                    else
                    {
                        Task.WaitAll(tasks, token);
                    }
                }
                else if (timeoutInSecs.Assigned())
                {
                    // On timeout WaitAll returns false without throwing, so neither callback runs.
                    Task.WaitAll(tasks, TimeSpan.FromSeconds(timeoutInSecs.Value).TotalMilliseconds.ToInt());
                }
                else
                {
                    Task.WaitAll(tasks);
                }
            }
            catch (Exception ex)
            {
                // successfullExecution runs only when a cancellation-type exception ends the wait;
                // tasks that finish normally call neither callback.
                var taskCancelled = IsCancellationException(ex);

                if (taskCancelled)
                {
                    if (successfullExecution.Assigned())
                    {
                        successfullExecution();
                    }

                    return;
                }

                if (UnknownExceptionOccured.Assigned())
                {
                    UnknownExceptionOccured(ex);
                }
            }
        }

        /// <summary> Delegate for handling exceptions which is not being handled. </summary>
        /// <param name="ex"> The unknown exception. </param>
        public delegate void ExceptionHandler(Exception ex);

		/// <summary> Delegate for handling task successful execution. </summary>
		public delegate void SuccessfullExecutionHandler();
	}
}

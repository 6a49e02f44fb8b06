/*
 * Runs every registered BackgroundTask in an endless loop, calling ExecutePaused on each and then
 * sleeping five seconds, so each task fires on its own Pause.
 */
using System;
using System.Collections;
using System.Threading;
using DRADAVO.Client.Properties;
using DRADAVO.Client.Application;

namespace DRADAVO.Client
{
	public class BackgroundTasks : Application.Helpers.Task
	{
		/// <summary>
		/// The loop reads this list with foreach, so adding a task while Run is looping makes the
		/// enumerator throw.
		/// </summary>
		ArrayList _tasks = new ArrayList();

		public BackgroundTasks()
		{
		}

		public void AddTask(BackgroundTask tsk)
		{
			_tasks.Add(tsk);
		}

		public override void Run()
		{
			while(true)
			{
				foreach (BackgroundTask tsk in _tasks)
				{
					try
					{
						tsk.ExecutePaused();
					}
					catch (ThreadAbortException e)
					{
						// Rethrown so that aborting the thread ends the loop instead of reaching
						// the logging catch below.
						throw e;
					}
					catch (Exception e)
					{
						// Any other error is logged by task type and the loop goes on to the next
						// task.
						Logger.LogCritical("{0} - {1}",tsk.GetType().Name,e);
					}
				}
				Thread.Sleep(5000);
			}
		}
	}
}

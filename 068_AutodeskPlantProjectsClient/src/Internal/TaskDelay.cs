/*
 * Implements ITaskDelay by delegating to Task.Delay, which ends cancelled if the token fires
 * first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Plant.Projects.Client.Internal
{
	public class TaskDelay : ITaskDelay
	{
		public Task Delay(TimeSpan timeSpan, CancellationToken ctx)
		{
			return Task.Delay(timeSpan, ctx);
		}
    }
}

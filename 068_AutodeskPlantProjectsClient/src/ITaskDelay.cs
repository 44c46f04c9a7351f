/*
 * Abstracts a cancellable timed wait so callers can substitute another implementation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Plant.Projects.Client
{
	public interface ITaskDelay
	{
		Task Delay(TimeSpan timeSpan, CancellationToken ctx);
	}
}

/*
 * Declares the asynchronous job operations a notification client exposes: fetch, add, update and
 * remove a job by id.
 */
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;

namespace Autodesk.Plant.Notification.Client
{
	public interface IPlantNotificationClient
	{
		Task<PlantNotificationJob> GetJob(string jobId);

		Task<bool> AddJob(PlantNotificationJob    job);

		Task<bool> UpdateJob(string jobId, PlantNotificationJob newjob);

		Task<bool> RemoveJob(string jobId);
	}
}

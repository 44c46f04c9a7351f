/*
 * Calls the notification service's job endpoints through an injected fluent REST client and turns
 * each HTTP outcome into a bool or a job. Each method rejects null or empty input with false or
 * null before sending anything. Add and update wrap the single job in a request whose Jobs list
 * holds one entry, while get and remove append the id after the job path fragment. A true result
 * needs both an accepted status code and the response body's Status flag.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Plant.Common.Entities;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;

namespace Autodesk.Plant.Notification.Client
{
	public class PlantNotificationClient : IPlantNotificationClient
	{
		private readonly IFluentRestClient _restClient;

		public PlantNotificationClient(IFluentRestClient restClient)
		{
			_restClient = restClient;
		}


		public async Task<bool> AddJob(PlantNotificationJob job)
		{
			if (job == null)
				return false;

			PlantNotificationRequest patchJob = new PlantNotificationRequest
			{
				Jobs = new System.Collections.Generic.List<Autodesk.Plant.Common.Entities.PlantNotificationJob> { job }
			};

			var response = await 
				_restClient
				.BuildRequest("AddJob")
				.POST
				.AddPathFragment($"job")
				.SendingJsonBody(patchJob)
				.GetResponseAsync<PlantNotificationResponse>()
				.ConfigureAwait(false);

			// Only 201 Created counts here, so any other status, even 200, returns false without
			// reading the body.
			if (response.StatusCode != HttpStatusCode.Created)
				return false;

			return response.Body.Status;
		}

		public async Task<PlantNotificationJob> GetJob(string jobId)
		{
			if (string.IsNullOrEmpty(jobId))
				return null;

			try
			{
				var response = await 
					_restClient
						.BuildRequest("GetJob")
						.GET
						.AddPathFragment($"job")
						.AddPathFragment($"{jobId}")
						.SendingNoBody
						.WithExceptionOnFailure(async msg =>
						{
							// Every failed response becomes a FluentRestException carrying
							// NotFound and the response text, so the catch below handles all
							// failures the same way.
							var ob = await msg.Content.ReadAsStringAsync();
							return new FluentRestException(HttpStatusCode.NotFound, ob);
						})
						.GetResponseAsync<PlantNotificationResponse>()
						.ConfigureAwait(false);

				// A successful response with an empty Jobs list yields null.
				if (response.IsSuccessStatusCode && response.Body.Status)
					return response.Body.Jobs.FirstOrDefault();
				else
					return null;
			}
			catch (FluentRestException)
			{
				// A failed lookup returns a placeholder job whose Status is "NotFound" instead of
				// null, so callers can tell it apart from rejected input.
				return new PlantNotificationJob
				{
					Status = "NotFound"
				};
			}
		}

		public async Task<bool> UpdateJob(string jobId, PlantNotificationJob newjob)
		{
			if (string.IsNullOrEmpty(jobId))
				return false;
			if (newjob == null)
				return false;

			PlantNotificationRequest patchJob = new PlantNotificationRequest
			{
				Jobs = new System.Collections.Generic.List<Autodesk.Plant.Common.Entities.PlantNotificationJob> { newjob }
			};

			var response = await 
				_restClient
				.BuildRequest("UpdateJob")
				.PATCH
				.AddPathFragment($"job")
				.SendingJsonBody(patchJob)
				.GetResponseAsync<PlantNotificationResponse>()
				.ConfigureAwait(false);

			return response.IsSuccessStatusCode ? response.Body.Status : false;
		}

		public async Task<bool> RemoveJob(string jobId)
		{
			if (string.IsNullOrEmpty(jobId))
				return false;

			var response = await 
				_restClient
					.BuildRequest("RemoveJob")
					.DELETE
					.AddPathFragment($"job")
					.AddPathFragment($"{jobId}")
					.SendingNoBody
					.GetResponseAsync<PlantNotificationResponse>()
					.ConfigureAwait(false);

			return response.IsSuccessStatusCode ? response.Body.Status : false;
		}
	}
}

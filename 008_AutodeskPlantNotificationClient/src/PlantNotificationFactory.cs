/*
 * Gives the OAuth2 client factory base a way to build bare clients: each CreateBare call asks the
 * injected fluent REST client factory for a client made from the given pipeline builder and
 * options, and wraps it in a new PlantNotificationClient.
 */
using System;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;

namespace Autodesk.Plant.Notification.Client
{
	public class PlantNotificationFactory : OAuth2ClientFactoryBase<IPlantNotificationClient>,
	IPlantNotificationClientFactory
	{
		private readonly IFluentRestClientFactory _fluentRestServiceClientFactory;

		public PlantNotificationFactory(IServiceProvider serviceProvider, IFluentRestClientFactory fluentRestServiceClientFactory)
			: base(serviceProvider, returnImmediately: false)
		{
			_fluentRestServiceClientFactory = fluentRestServiceClientFactory;
		}

		public override IPlantNotificationClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder)
		{
			return new PlantNotificationClient(_fluentRestServiceClientFactory.Create(builder, options));
		}
	}
}

using Autodesk.Http.DevPortal;

namespace Autodesk.Plant.Notification.Client
{
	/// <summary>
	/// Makes <see cref="IPlantNotificationClient"/> instances from client defaults (see PlantNotificationFactory).
	/// </summary>
	public interface IPlantNotificationClientFactory : IOAuth2ClientFactory<IPlantNotificationClient>
	{
	}
}

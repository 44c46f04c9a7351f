namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Details specific to the state after creating an incomplete object with an initial part.
/// </summary>
public class CreatedPartDetails : BaseObjectDetails
{
}

// The product's namespace Autodesk.ProcessPower.PnP3dPartsRepository.AttachmentDataBase; 075 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnP3dPartsRepository.AttachmentDataBase { internal static class NamespaceMarker { } }

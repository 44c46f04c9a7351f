/*
 * Progress steps numbered 1 to 9, so the default value 0 matches no member.
 */
namespace Autodesk.Plant.Common.Entities.Iso
{
    public enum IsoProcessStatus
    {
        UploadPcfStarted=1,
        OnePcfFileDone,
        AllPcfFilesDone,
        OnePcfFileFailed,
        ProcessIsoStarted,
        StartAllocateStorage,
        AllocateStorageCompleted,
        UploadFailed,
        Completed
    }
}


/*
 * Holds one message string, given to the constructor and writable later; the class derives only
 * from object.
 */
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    public class ReplicatonCreationProgressEventArgs
    {
        public ReplicatonCreationProgressEventArgs(string msg)
        {
            this.Message = msg;
        }

        public string Message { get; set; }
    }

}

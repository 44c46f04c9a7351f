/*
 * A hasher wraps a download's destination stream. Bytes go to Destination, and ValidateHash then
 * checks them against the object details the factory was given.
 */
using System;
using System.IO;
using Autodesk.Storage.Client.Entities;

namespace Autodesk.Storage.Client.Internals
{
    public interface IDownloadStreamHasher : IDisposable
    {
        Stream Destination { get; }
        string ValidateHash();
    }
    
    public interface IDownloadStreamHasherFactory
    {
        IDownloadStreamHasher Create(ObjectDetails objectDetails, Stream destinationToWrap);
    }
}
